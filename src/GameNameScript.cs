/*
 * Labels the text when the object is enabled: "Offline Mode" when offline, or "Game: " plus the
 * current room's name. When online but not in a room, it hides its own object.
 */
using UnityEngine;

public class GameNameScript : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text text;

    private void OnEnable()
    {
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            text.text = "Offline Mode";
        }
        else
        {
            Room room = PhotonNetwork.room;
            if (room == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                text.text = "Game: " + room.name;
            }
        }
    }
}
