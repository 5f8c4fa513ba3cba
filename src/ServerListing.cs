/*
 * One row in the server list: the template copy holds a room's name, player count, kill setting
 * and level thumbnail. MakeCopy is called on the template to produce each row, and clicking a row
 * joins that room through the network manager, or shows the connectivity prompt when there is no
 * lobby connection.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerListing : MonoBehaviour
{
	[SerializeField]private Text serverName;
	[SerializeField]private Text serverCapacity;
	[SerializeField]private Text serverKills;
    [SerializeField] private GameObject[] thumbs;
	private Level level;

	public ServerListing MakeCopy(string name, string capacity, Level level, int kills = 0)
	{
		// Cloning the whole GameObject gives the copy its own child Text fields and thumbnails,
		// which are then filled in.
		ServerListing sc = Instantiate(gameObject).GetComponent<ServerListing>();
		sc.serverName.text = name;
		sc.serverCapacity.text = capacity;
		// A kill count of 0 is shown as "?".
		sc.serverKills.text = kills == 0 ? "?" : kills.ToString();
        // Parenting to the template's parent, with its local position and scale, places the copy
        // in the same container.
        sc.transform.SetParent(transform.parent);
		sc.transform.localPosition = transform.localPosition;
        sc.transform.localScale = transform.localScale;
		sc.gameObject.SetActive(true);
        sc.level = level;
        // Only the thumbnail for Level1, Level2 or Level3 is turned on; any other level leaves the
        // thumbnails as cloned.
        switch(level)
        {
            case Level.Level1:
                sc.thumbs[0].SetActive(true);
                break;
            case Level.Level2:
                sc.thumbs[1].SetActive(true);
                break;
            case Level.Level3:
                sc.thumbs[2].SetActive(true);
                break;
            default:
                break;
        }
		return sc;
	}

	public Level GetLevel()
	{
		return level;
	}

	public string ServerName()
	{
		return serverName.text;
	}

	public void OnClick()
	{
		if (!PhotonNetwork.connectedAndReady || !PhotonNetwork.insideLobby)
		{
			ConnectivityPrompt.Show();
		}
		else
		{
			NetworkManagerTorrinex.Instance().TryJoinServer(this);
		}
	}
}
