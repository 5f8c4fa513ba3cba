/*
 * Fills one kill-feed entry: the killer's name always, and the victim as "AI" for the three AI
 * kill types.
 */
using UnityEngine;
using UnityEngine.UI;


public class KillReport : MonoBehaviour {

    [SerializeField]
    private Text killerName;
    [SerializeField]
    private Text killeeName;
    [SerializeField]
    private Image killIcon;

    public void SetContents( string killerName, string killeeName, KillType killType ) {
        this.killerName.text = killerName;

        switch ( killType ) {
            // For AI kill types the given victim name is ignored.
            case KillType.AI_DASH:
            case KillType.AI_MELEE:
            case KillType.AI_PROJECTILE:
                this.killeeName.text = "AI";
                break;
            default:
                this.killeeName.text = killeeName;
                break;
        }
    }
}
