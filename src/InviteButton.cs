/*
 * A click shares an invite for the current room, if in one.
 */
using UnityEngine;

public class InviteButton : MonoBehaviour {

    public void OnClick() {
        if ( PhotonNetwork.room != null ) {
            InviteManager.Instance().SendInvites( PhotonNetwork.room.name );
        }
    }
	
}
