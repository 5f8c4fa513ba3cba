/*
 * Hides this invite panel after joining a room unless the room is marked private and the player is
 * alone; clicking shares an invite and hides it.
 */
using UnityEngine;

public class InviteScreen : Photon.PunBehaviour
{
    public override void OnJoinedRoom()
    {
        if (PhotonNetwork.room.customProperties[ "private" ] == null || !(bool)PhotonNetwork.room.customProperties[ "private" ] || PhotonNetwork.room.playerCount > 1)
        {
            gameObject.SetActive(false);
        }
    }

    public void InviteClicked()
    {
        if (PhotonNetwork.room != null)
        {
            InviteManager.Instance().SendInvites(PhotonNetwork.room.name);
        }

        gameObject.SetActive(false);
    }
}
