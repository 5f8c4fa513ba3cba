/*
 * Button handler that opens a configured menu. When leaveMatch is set, it also leaves the Photon
 * room, cleans up the match or, if none exists, destroys any NetworkedPlayer objects, and then
 * loads the "Empty" scene.
 */
using UnityEngine;

public class MenuSwitchButton : MonoBehaviour 
{
    [SerializeField]
    private MenuType menuType;
    [SerializeField]
    private bool leaveMatch;

    public void OnClick()
    {
        MenusManager.Instance().OpenMenu(menuType);
        if (leaveMatch)
        {
            PhotonNetwork.LeaveRoom();
            var curMatch = MatchManager.Instance();
			if (curMatch != null)
				curMatch.CleanUp();
			else
			{
				var players = FindObjectsOfType<NetworkedPlayer>();
				foreach(var p in players)
					Destroy(p.gameObject);
			}
            Application.LoadLevel("Empty");
        }
    }
}
