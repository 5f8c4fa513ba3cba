/*
 * Persistent Photon connection holder. Start connects to the US region with the configured game
 * version, OnConnectedToMaster joins the lobby, and each room-list update rebuilds the server
 * list. Join and create calls set up a match through MatchManager and then load its level. Offline
 * mode is entered by disconnecting first and left by reconnecting.
 */
using UnityEngine;

public class NetworkManagerTorrinex : Photon.PunBehaviour
{
    [SerializeField]
    private ServerList serverList;

    private static NetworkManagerTorrinex networkManager;

    [SerializeField]
    private string gameVersion = "0.1";

    public static NetworkManagerTorrinex Instance()
    {
        return networkManager;
    }

    private void Awake()
    {
        networkManager = this;
        // Keeps the connection for up to 60 seconds while the app is in the background.
        PhotonNetwork.BackgroundTimeout = 60f;
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        Connect();
    }

    public string GameVersion()
    {
        return gameVersion;
    }

    public void Connect()
    {
        PhotonNetwork.ConnectToRegion(CloudRegionCode.us, gameVersion);
    }

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    public virtual void OnDisconnectedFromPhoton()
    {
    }

    public void OnConnectionFail()
    {
    }

    public void OnFailedToConnectToPhoton()
    {
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();
    }

    public override void OnReceivedRoomListUpdate()
    {
        serverList.InitListings();
    }

    public void TryJoinServer(ServerListing serverListing)
    {
        // A null listing means there is nothing to join, so the client disconnects and goes back
        // to the START menu.
        if (serverListing == null)
        {
            Instance().Disconnect();
            MenusManager.Instance().OpenMenu(MenuType.START);
            return;
        }
        // Joining passes false where creating passes true as the third SetupMatch argument, along
        // with capacity 0 and 6 kills.
        MatchManager.SetupMatch(serverListing.ServerName(), serverListing.GetLevel(), false, false, 0, 6);
        MatchManager.LoadLevel();
    }

    public void TryJoinServer(string serverName, Level level)
    {
        MatchManager.SetupMatch(serverName, level, false, false, 0, 6);
        MatchManager.LoadLevel();
    }

    public void CreateAndJoinServer(string name = null, bool isPublic = true, int capacity = 0, int kills = 6)
    {
        // The private flag is passed as the inverse of isPublic, and the level comes from
        // LevelButton.selectedLevel.
        MatchManager.SetupMatch(name, LevelButton.selectedLevel, true, !isPublic, capacity, kills);
        MatchManager.LoadLevel();
    }

    public void CreateAndJoinServer(string name, Level level, bool isPublic = true, int capacity = 0, int kills = 6)
    {
        MatchManager.SetupMatch(name, level, true, !isPublic, capacity, kills);
        MatchManager.LoadLevel();
    }

    public void EnterOfflineMode()
    {
        Disconnect();
        PhotonNetwork.offlineMode = true;
    }

    public void ExitOfflineMode()
    {
        // Does nothing when already online, so no second connect is started.
        if (!PhotonNetwork.offlineMode)
            return;

        PhotonNetwork.offlineMode = false;
        Connect();
    }

    public static bool IsInOfflineMode()
    {
        return PhotonNetwork.offlineMode;
    }
}
