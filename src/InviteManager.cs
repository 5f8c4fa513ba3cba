/*
 * A persistent singleton that checks every 3 seconds for an invite string stored in PlayerPrefs
 * under "UrlStr". It runs only once connected and after gameHasLoaded is set. It reads the "room"
 * parameter from the string, opens the join menu, and joins that room after a delay. The
 * handlingInvite flag blocks overlapping attempts until parsing fails or the join coroutine
 * finishes. SendInvites shares a link for a room and keeps ShareButton.isSharing true for 5
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class InviteManager : Photon.PunBehaviour
{
    private static InviteManager inviteManager = null;
    public static InviteManager Instance()
    {
        return inviteManager;
    }

    /// <summary>
    /// HandlerLoop does nothing until other code sets this to true.
    /// </summary>
    public static bool gameHasLoaded = false;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        inviteManager = this;
    }

    void Start()
    {
        StartCoroutine(HandlerLoop());
    }

    /// <summary>
    /// Runs for as long as the object lives; Awake keeps it across scene loads.
    /// </summary>
    IEnumerator HandlerLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(3.0f);
            if (PhotonNetwork.connectedAndReady && gameHasLoaded)
            {
                HandleInvite();
            }
        }
    }

    /// <summary>
    /// True from the start of parsing until a failed parse or the end of WaitAndJoinRoom; every
    /// early return clears it.
    /// </summary>
    private bool handlingInvite;
    void HandleInvite()
    {
        if (handlingInvite)
        {
            return;
        }
        handlingInvite = true;

        string roomName = null;

        string invite = PlayerPrefs.HasKey("UrlStr") ? PlayerPrefs.GetString("UrlStr") : null;
        // The key is deleted right after it is read, so each stored invite is processed at most
        // once, even when parsing fails.
        PlayerPrefs.DeleteKey("UrlStr");

        if (string.IsNullOrEmpty(invite))
        {
            handlingInvite = false;
            return;
        }

        string[] arr = invite.Split(new string[] { "://" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (arr.Length < 2)
        {
            handlingInvite = false;
            return;
        }
        arr = arr[1].Split(new string[] { "?" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (arr.Length != 1)
        {
            handlingInvite = false;
            return;
        }
        arr = arr[0].Split(new string[] { "&" }, System.StringSplitOptions.RemoveEmptyEntries);

        foreach (string entry in arr)
        {
            // Entries without exactly one non-empty value, such as "room=" or "a=b=c", are
            // skipped; if "room" appears twice, the last one wins.
            string[] pair = entry.Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (pair.Length != 2)
            {
                continue;
            }
            if (pair[0] == "room")
            {
                roomName = pair[1];
            }
        }

        if (string.IsNullOrEmpty(roomName))
        {
            handlingInvite = false;
            return;
        }

        MenusManager.Instance().OpenMenu(MenuType.MP_JOIN);

        // When not yet connected, waits 5 seconds first so the connection has time to finish.
        if ( PhotonNetwork.connectedAndReady ) {
            StartCoroutine(WaitAndJoinRoom(roomName, 0.0f));
        } else {
            StartCoroutine(WaitAndJoinRoom(roomName, 5.0f));
        }
        
    }
    IEnumerator WaitAndJoinRoom( string room, float waitTime ) {
        yield return new WaitForSeconds( waitTime );

        // If still not connected after the wait, nothing is joined and only the flag is cleared.
        if ( PhotonNetwork.connectedAndReady ) {
            if ( PhotonNetwork.room != null ) {
                PhotonNetwork.LeaveRoom();
            }

            Application.LoadLevel( "Empty" );

            // Iterate all rooms, find the one with the matching name
            foreach ( RoomInfo ri in PhotonNetwork.GetRoomList() ) {
                // Only rooms whose "level" property is present and below 3 are joined; the cast
                // expects an int to be stored.
                if ( ri.name == room && ri.customProperties[ "level" ] != null && (int)ri.customProperties[ "level" ] < 3 ) {
                    NetworkManagerTorrinex.Instance().TryJoinServer(room, (Level)(int)ri.customProperties[ "level" ]);
                    handlingInvite = false;
                    yield break;
                }
            }
            // Didn't find the room? Try joining a room which probably doesn't exist so we can throw error
            NetworkManagerTorrinex.Instance().TryJoinServer( "roomdoesnotexist", Level.Level1 );
        }

        handlingInvite = false;
    }

    public void SendInvites( string roomName ) {
        // The flag is cleared after a fixed 5 seconds, whatever the share does.
        ShareButton.isSharing = true;
        UM_ShareUtility.ShareMedia( "Join my game in Block Battles: Heroes at War!", "Join my game in Block Battles: Heroes at War! Follow the link to join:\nhttp://games.example/bbhaw.html?room=" + roomName );
        StartCoroutine( WaitThenSetNotSharing() );
    }
    IEnumerator WaitThenSetNotSharing() {
        yield return new WaitForSeconds(5.0f);
        ShareButton.isSharing = false;
    }
}
