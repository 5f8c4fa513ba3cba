/*
 * One scoreboard row that doubles as a template. MakeCopy clones it beside itself and fills the
 * copy from a ScoreboardEntry. RefreshVisuals builds a portrait by cloning the body of the non-AI
 * networked player owned by this row's PhotonPlayer into visualTransform. The clone is moved to
 * the UI layer, centered vertically, scaled down and posed facing world -z. SetStats writes the
 * texts, with offline and online layouts.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchInfoEntry : MonoBehaviour {

    [SerializeField]
    private Transform visualTransform;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text killsText;
    [SerializeField]
    private Text deathsText;
	[SerializeField]
	private Text aiText;
    [SerializeField]
    private Text pingText;

    /// <summary>
    /// Must be set before RefreshVisuals or SetStats; SetStats reads its name.
    /// </summary>
    public PhotonPlayer player;

    public MatchInfoEntry MakeCopy( ScoreboardEntry se ) {
        MatchInfoEntry ret = GameObject.Instantiate(gameObject).GetComponent<MatchInfoEntry>();
        ret.transform.SetParent(transform.parent);
        // Local position and scale are copied after reparenting, so the copy sits exactly over the
        // template under the same parent.
        ret.transform.localPosition = transform.localPosition;
        ret.transform.localScale = transform.localScale;
        // Activated explicitly, so the copy shows even if the template is inactive.
        ret.gameObject.SetActive( true );

        ret.player = se.player;
        // Visuals are built before the stats are written; both read player, which is set just
        // above.
        ret.RefreshVisuals();
        ret.SetStats( se.playerKills, se.deaths, se.aiKills, se.ping );

        return ret;
    }

    public void RefreshVisuals() {
        // A Body already under visualTransform means the portrait exists, so repeated calls do not
        // stack copies.
        if ( visualTransform.GetComponentInChildren<Body>() != null ) {
            return;
        }

        NetworkedPlayer matchedPlayer = null;
        NetworkedPlayer[] players = GameObject.FindObjectsOfType<NetworkedPlayer>();
        // The first non-AI NetworkedPlayer owned by this row's player is used; with no match no
        // portrait is built.
        foreach ( NetworkedPlayer candidate in players ) {
            if ( candidate is AIPlayer ) { continue; }
            if ( candidate.photonView.owner == player ) {
                matchedPlayer = candidate;
                break;
            }
        }

        if ( matchedPlayer != null ) {
            Body playerBody = matchedPlayer.gameObject.GetComponentInChildren<Body>();
            if ( playerBody != null ) {
                GameObject newBody = GameObject.Instantiate( playerBody.gameObject, visualTransform.position, visualTransform.rotation ) as GameObject;
                if ( newBody != null ) {
                    Body visualBody = newBody.GetComponent<Body>();
                    if ( visualBody != null ) {
                        // Renderers are enabled on the clone, since it copies the enabled state of
                        // the source body's renderers.
                        foreach ( Renderer r in visualBody.GetComponentsInChildren<Renderer>() ) {
                            r.enabled = true;
                        }

                        // Set layers
                        SetLayerRecursively( visualBody.gameObject, LayerMask.NameToLayer( "UI" ) );

                        // Find bounds center
                        Bounds mb = new Bounds( visualBody.transform.position, Vector3.zero );
                        foreach ( MeshRenderer mr in visualBody.GetComponentsInChildren<MeshRenderer>() ) {
                            mb.Encapsulate( mr.bounds );
                        }

                        Debug.DrawLine( mb.center, mb.center + Vector3.right * mb.extents.x, Color.red, 100.0f );
                        Debug.DrawLine( mb.center, mb.center + Vector3.up * mb.extents.y, Color.green, 100.0f );
                        Debug.DrawLine( mb.center, mb.center + Vector3.forward * mb.extents.z, Color.blue, 100.0f );
                        
                        // Fix center
                        Transform center = visualBody.transform;
                        // Shifts the body down by the height of its bounds center above the pivot;
                        // e.g. a pivot at y=0 with a center at y=1 moves the body to y=-1, so the
                        // mesh's middle sits at the old pivot height.
                        center.position -= Vector3.up * (mb.center.y - visualBody.transform.position.y);

                        // Re-center and scale about center
                        visualTransform.localScale = Vector3.one;
                        visualBody.transform.parent = visualTransform;
                        visualTransform.localScale *= .7f;
                        // All three pivots face world -z with world up, and the whole portrait is
                        // then turned -35 degrees about y.
                        visualBody.bodyPivot.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
                        visualBody.legsPivot.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
                        visualBody.headPivot.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
                        visualTransform.Rotate(0, -35f, 0f);
                        // The Animator is disabled so animation does not overwrite the pose just
                        // set.
                        visualBody.GetComponentInChildren<Animator>().enabled = false;
                    }
                }
            }
        }
    }

    public void SetStats( int playerKills, int deaths, int aiKills, int ping ) {
        // Offline, the kills text shows AI kills and the AI and ping texts are blanked; online, it
        // shows player kills, AI kills and a colored ping.
        if ( NetworkManagerTorrinex.IsInOfflineMode() ) {
            // Falls back to player.ToString() when the player's name is empty.
            nameText.text = (player.name != string.Empty ? player.name : player.ToString()).ToString();
            killsText.text = "Kills: " + aiKills.ToString();
            deathsText.text = "Deaths " + deaths.ToString();
            aiText.text = string.Empty;
            if ( pingText != null ) {
                pingText.text = string.Empty;
            }
        } else {
            nameText.text = (player.name != string.Empty ? player.name : player.ToString()).ToString();
            killsText.text = "Kills: " + playerKills.ToString();
            deathsText.text = "Deaths " + deaths.ToString();
            aiText.text = "AI: " + aiKills.ToString();
            if ( pingText != null ) {
                string color = "red";
                // Ping colors: up to 150 green, up to 250 orange, otherwise red; e.g. 200 gives
                // "<color=orange>200ms</color>" as rich text.
                if ( ping <= 150 ) {
                    color = "green";
                } else if ( ping <= 250 ) {
                    color = "orange";
                }
                pingText.text = "<color=" + color + ">" + ping.ToString() + "ms</color>";
            }
        }
    }

    /// <summary>
    /// Depth-first: sets the layer on this object, then on each child's subtree.
    /// </summary>
    private void SetLayerRecursively( GameObject obj, int newLayer ) {
        
        if ( null == obj ) { return; }

        obj.layer = newLayer;

        foreach ( Transform child in obj.transform ) {
            if ( null == child ) { continue; }
            SetLayerRecursively( child.gameObject, newLayer );
        }
    }
}
