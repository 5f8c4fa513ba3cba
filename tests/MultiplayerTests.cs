/*
 * Plays the online flow from the first scene against PhotonServer, whose rooms, players, RPCs,
 * ping and reachability the tests set directly. AddRoom publishes a room carrying level, private
 * and kills lobby properties and runs a frame, Rows and ClickRow read and press the server list's
 * rows, and HostGame creates a default public game and waits until the local player is alive in
 * play. PressZ holds Z for one frame; each press scores a kill for the local player, as "Kills: 1"
 * after one press and the win after six show. Prompts are checked by activeInHierarchy, counting
 * hidden parents.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;

/// <summary>
/// Online connection and lobby, server list, create game, join game, multiplayer
/// match and invites, played from the first scene against the stand-in server.
/// </summary>
public class MultiplayerTests : IDisposable
{
	public void Dispose()
	{
		AssertNoExceptions();
	}

	private static bool Shown(string name)
	{
		return Find(name).activeInHierarchy;
	}

	private static string Text(string name)
	{
		return Find(name).GetComponent<Text>().text;
	}

	/// <summary>
	/// Every room gets 8 kills and lists all three properties in the lobby; the frame lets the game
	/// take the updated room list.
	/// </summary>
	private static void AddRoom(string name, Level level, bool isPrivate = false, int players = 1, byte max = 4, bool visible = true)
	{
		Hashtable props = new Hashtable();
		props["level"] = (int)level;
		props["private"] = isPrivate;
		props["kills"] = 8;
		PhotonServer.AddRoom(name, new RoomOptions { maxPlayers = max, isVisible = visible, customRoomProperties = props, customRoomPropertiesForLobby = new[] { "level", "private", "kills" } }, players);
		Host.Frame();
	}

	private static string[] Rows()
	{
		// Sorted by name, so assertions do not rely on row order.
		return ServerList.Instance().GetComponentsInChildren<ServerListing>().Select(l => l.ServerName()).OrderBy(n => n).ToArray();
	}

	private static void ClickRow(string room)
	{
		ServerList.Instance().GetComponentsInChildren<ServerListing>().First(l => l.ServerName() == room).GetComponent<Button>().onClick.Invoke();
		Host.Frame();
	}

	private static void OpenServerList(Level level)
	{
		Click("MultiplayerButton");
		Click("FindGameButton");
		Click("MP" + level);
	}

	private static void Type(string field, string text)
	{
		Find(field).GetComponent<InputField>().text = text;
		Host.Frame();
	}

	private static MatchManager Match()
	{
		return MatchManager.Instance();
	}

	private static void RunUntilPlaying()
	{
		// Waits up to 20 s for a match in Play with the local player spawned and alive.
		Assert.True(RunUntil(() => Match() != null && Match().matchState == MatchManager.MatchState.Play && NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.isAlive, 20f));
	}

	/// <summary>Creates a public game with the prompt's defaults and plays it alone against bots.</summary>
	private static void HostGame()
	{
		OpenServerList(Level.Level1);
		Click("CreateGameButton");
		Click("LaunchButton");
		RunUntilPlaying();
	}

	private static void PressZ()
	{
		Input.SetKey(KeyCode.Z, true);
		Host.Frame();
		Input.SetKey(KeyCode.Z, false);
		Host.Frame();
	}

	private static string[] Reports()
	{
		return Find("KillReports").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
	}

	/// <summary>
	/// A room of 3 plus the local player in the lobby gives "4 Players Online (3 In Battle)"; being
	/// connected at launch, finding a game shows neither prompt.
	/// </summary>
	[Fact]
	public void ConnectsAtLaunchAndCountsPlayersOnline()
	{
		Launch();
		Assert.True(PhotonNetwork.insideLobby);
		AddRoom("Busy", Level.Level2, players: 3);
		Click("MultiplayerButton");
		Assert.Equal("4 Players Online (3 In Battle)", Text("PlayerCount"));
		Click("FindGameButton");
		Assert.False(Shown("ConnectivityPrompt"));
		Assert.False(Shown("ConnectingPrompt"));
	}

	/// <summary>
	/// With the server unreachable, reconnecting leaves the prompt up and the client not ready;
	/// once reachable, the same button reaches the lobby within three frames.
	/// </summary>
	[Fact]
	public void LostConnectionShowsTheConnectivityPromptAndReconnectReachesTheLobby()
	{
		Launch();
		OpenServerList(Level.Level1);
		PhotonServer.Reachable = false;
		PhotonServer.FailConnection();
		Host.Frame();
		Assert.True(Shown("ConnectivityPrompt"));
		Click("ReconnectButton");
		Host.Frames(3);
		Assert.True(Shown("ConnectivityPrompt"));
		Assert.False(PhotonNetwork.connectedAndReady);
		PhotonServer.Reachable = true;
		Click("ReconnectButton");
		Host.Frames(3);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.False(Shown("ConnectivityPrompt"));
		Assert.False(Shown("ConnectingPrompt"));
	}

	/// <summary>
	/// Only the chosen level's rooms that are public, visible and not full are listed: Bravo is
	/// private, Crowded is 4/4, Hidden is invisible and Elsewhere is level 2. A row reads name,
	/// players/max and kills.
	/// </summary>
	[Fact]
	public void ServerListShowsTheSelectedLevelsOpenPublicRooms()
	{
		Launch();
		AddRoom("Alpha", Level.Level1);
		AddRoom("Brave", Level.Level1, players: 2);
		AddRoom("Bravo", Level.Level1, isPrivate: true);
		AddRoom("Crowded", Level.Level1, players: 4);
		AddRoom("Hidden", Level.Level1, visible: false);
		AddRoom("Elsewhere", Level.Level2);
		OpenServerList(Level.Level1);
		Assert.Equal(new[] { "Alpha", "Brave" }, Rows());
		ServerListing brave = ServerList.Instance().GetComponentsInChildren<ServerListing>().First(l => l.ServerName() == "Brave");
		Assert.Equal(new[] { "Brave", "2/4", "8" }, brave.GetComponentsInChildren<Text>().Select(t => t.text).ToArray());
		Click("MPLevel2");
		Assert.Equal(new[] { "Elsewhere" }, Rows());
	}

	/// <summary>
	/// Two typed letters filter public rooms by name; from three, private matches join too, so
	/// "bra" adds Bravo. Cancelling empties the field and swaps the cancel button back for the
	/// icon.
	/// </summary>
	[Fact]
	public void NameFilterShowsPrivateRoomsFromThreeCharactersAndClears()
	{
		Launch();
		AddRoom("Alpha", Level.Level1);
		AddRoom("Brave", Level.Level1);
		AddRoom("Bravo", Level.Level1, isPrivate: true);
		OpenServerList(Level.Level1);
		Type("FilterField", "br");
		Assert.Equal(new[] { "Brave" }, Rows());
		Assert.True(Shown("CancelFilter"));
		Assert.False(Shown("FilterIcon"));
		Type("FilterField", "bra");
		Assert.Equal(new[] { "Brave", "Bravo" }, Rows());
		Click("CancelFilter");
		Assert.Equal("", Find("FilterField").GetComponent<InputField>().text);
		Assert.Equal(new[] { "Alpha", "Brave" }, Rows());
		Assert.False(Shown("CancelFilter"));
		Assert.True(Shown("FilterIcon"));
	}

	/// <summary>
	/// Quick match joins the listed room, making it 2 players; with no room left it makes its own,
	/// named by the code pattern, as master client for 4.
	/// </summary>
	[Fact]
	public void QuickMatchJoinsAListedRoomOrCreatesOne()
	{
		Launch();
		AddRoom("Alpha", Level.Level2);
		OpenServerList(Level.Level2);
		Click("QuickMatchButton");
		RunUntilPlaying();
		Assert.Equal("level_station", Application.loadedLevelName);
		Assert.Equal("Alpha", PhotonNetwork.room.name);
		Assert.Equal(2, PhotonNetwork.room.playerCount);

		Launch();
		OpenServerList(Level.Level3);
		AddRoom("Gone", Level.Level3);
		// The room closes while its row is still shown: the refreshed list has none, so a room is made.
		PhotonServer.RemoveRoom("Gone");
		Host.Frame();
		Assert.Equal(new[] { "Gone" }, Rows());
		Click("QuickMatchButton");
		RunUntilPlaying();
		Assert.Equal("level_temple", Application.loadedLevelName);
		Assert.Matches("^[A-Z2-9]{3}-[A-Z2-9]{3}$", PhotonNetwork.room.name);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(4, PhotonNetwork.room.maxPlayers);
	}

	/// <summary>
	/// The create prompt proposes a code name and defaults to 4 players; the typed name, private
	/// toggle and dropdowns then shape the room made on launch, and its host sees the invite
	/// screen.
	/// </summary>
	[Fact]
	public void CreateGameMakesTheRoomFromThePromptAndLoadsTheLevel()
	{
		Launch();
		OpenServerList(Level.Level2);
		Click("CreateGameButton");
		Assert.Matches(">[A-Z2-9]{3}-[A-Z2-9]{3}<", Text("CreatePromptText"));
		Dropdown capacity = Find("CapacityDropdown").GetComponent<Dropdown>();
		Assert.Equal(new[] { "2 Players", "4 Players", "6 Players" }, capacity.options.Select(o => o.text).ToArray());
		Assert.Equal(1, capacity.value);
		InputField name = Find("GameNameField").GetComponent<InputField>();
		name.text = "crap zone";
		name.onEndEdit.Invoke(name.text);
		Find("PublicToggle").GetComponent<Toggle>().OnPointerClick(null);
		Assert.True(Shown("PrivateGameMessage"));
		// The stub raises no event for these, yet the room still gets 6 players and 10 kills, so
		// the indexes are read at launch: capacity 2 is "6 Players" and kills index 2 gives 10.
		capacity.value = 2;
		Find("KillsDropdown").GetComponent<Dropdown>().value = 2;
		Click("LaunchButton");
		Assert.True(Shown("ConnectingPrompt"));
		Assert.False(Shown("CreateGamePrompt"));
		RunUntilPlaying();
		Room room = PhotonNetwork.room;
		Assert.Equal("level_station", Application.loadedLevelName);
		// "crap zone" becomes "****_zone" with three digits from 100 to 999 added; the space
		// becomes an underscore.
		Assert.Matches("^\\*{4}_zone[1-9][0-9]{2}$", room.name);
		Assert.Equal(6, room.maxPlayers);
		// Level2 is stored as 1, since AddRoom and the game store the enum's int.
		Assert.Equal(new object[] { 1, true, 10 }, new[] { room.customProperties["level"], room.customProperties["private"], room.customProperties["kills"] });
		Assert.False(Shown("ConnectingPrompt"));
		Assert.True(Shown("InviteScreen"));
		Click("InviteFriends");
		Assert.Contains(Host.Log, l => l.Contains("?room=" + room.name));
		Assert.False(Shown("InviteScreen"));
	}

	/// <summary>
	/// Joining a listed room of 2 makes 3 and loads the temple level; a joiner gets no invite
	/// screen.
	/// </summary>
	[Fact]
	public void JoinsAListedRoom()
	{
		Launch();
		AddRoom("Alpha", Level.Level3, players: 2);
		OpenServerList(Level.Level3);
		ClickRow("Alpha");
		RunUntilPlaying();
		Assert.Equal("level_temple", Application.loadedLevelName);
		Assert.Equal(3, PhotonNetwork.room.playerCount);
		Assert.False(Shown("InviteScreen"));
	}

	/// <summary>
	/// A row whose room has closed fails to join: the Empty scene stays, the prompt names the cause
	/// and the stale row is dropped.
	/// </summary>
	[Fact]
	public void JoiningAMissingRoomShowsTheJoinFailPromptAndDropsTheListing()
	{
		Launch();
		AddRoom("Alpha", Level.Level1);
		AddRoom("Gone", Level.Level1);
		OpenServerList(Level.Level1);
		PhotonServer.RemoveRoom("Gone");
		ClickRow("Gone");
		Host.Frames(3);
		Assert.Equal("Empty", Application.loadedLevelName);
		Assert.True(Shown("JoinFailPrompt"));
		Assert.Equal("There was a problem joining the game:\nGame does not exist", Text("JoinFailText"));
		Assert.False(Shown("ConnectingPrompt"));
		Assert.Equal(new[] { "Alpha" }, Rows());
	}

	/// <summary>
	/// Six kills against a joined rival reach the target: first place, then after 5.5 s the
	/// match-over menu with 38 coins to collect. Play again restarts with no menu open; a respawn
	/// takes the player down for under 2.6 s and counts one death; ending the game returns to the
	/// lobby without play again.
	/// </summary>
	[Fact]
	public void MatchAgainstAnotherPlayerIsWonAtTheKillTargetAndPaysCoins()
	{
		Launch();
		int coins = PlayerPrefs.GetInt("NumCoins");
		HostGame();
		PhotonServer.AddPlayer("Rival");
		Host.Frame();
		for (int i = 0; i < 6; i++)
			PressZ();
		Assert.Equal(MatchManager.MatchState.EndPlay, Match().matchState);
		Assert.True(Shown("Place1"));
		Host.RunSeconds(5.5f);
		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
		Assert.Equal("1st", Text("MPPlace"));
		Assert.True(Shown("MPRank1"));
		Assert.Equal("38", Text("MPtotalCoinsText"));
		Click("MPCollect");
		Assert.Equal(coins + 38, PlayerPrefs.GetInt("NumCoins"));
		Click("MPPlayAgain");
		Host.Frames(2);
		Assert.Equal(MatchManager.MatchState.Play, Match().matchState);
		Assert.Equal(MenuType.COUNT, MenusManager.Instance().GetCurMenuType());
		Host.RunSeconds(2.5f);
		Click("RespawnButton");
		Assert.False(NetworkedPlayer.myPlayer.isAlive);
		Host.RunSeconds(2.6f);
		Assert.True(NetworkedPlayer.myPlayer.isAlive);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(1, Match().ScoresList().Find(e => e.player == PhotonNetwork.player).deaths);
		Click("EndGameButton");
		Host.Frames(3);
		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
		Assert.False(Shown("MPPlayAgain"));
		Assert.True(PhotonNetwork.insideLobby);
	}

	/// <summary>
	/// Alone the host plays one bot; a joining player replaces it, drops the waiting message and
	/// shows the target of 6 kills. Leaving brings the bot back, and the rival's name is reported
	/// on both joining and leaving.
	/// </summary>
	[Fact]
	public void PlayersJoiningAndLeavingSwapTheBotsAndAreReported()
	{
		Launch();
		HostGame();
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AIPlayer>());
		Assert.True(Shown("WaitingForPlayers"));
		PhotonPlayer rival = PhotonServer.AddPlayer("Rival");
		Host.Frames(2);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<AIPlayer>());
		Assert.False(Shown("WaitingForPlayers"));
		Assert.True(Shown("ObjectiveMessage"));
		Assert.Equal("First to 6 wins!", Find("ObjectiveMessage").GetComponentInChildren<Text>().text);
		Assert.Contains("Rival", Reports());
		PhotonServer.RemovePlayer(rival);
		Host.Frames(2);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AIPlayer>());
		Assert.True(Shown("WaitingForPlayers"));
		Assert.Equal(2, Reports().Count(r => r == "Rival"));
	}

	[Fact]
	public void KillsFillTheReportsAndScoreboardAndTheRivalsTargetPlacesSecond()
	{
		Launch();
		HostGame();
		PhotonPlayer rival = PhotonServer.AddPlayer("Rival");
		// Scoreboard RPC adding the rival with all counts at zero, so the rival has a row before
		// the kills arrive.
		PhotonServer.ReceiveRPC(Match().photonView.viewID, "UpdateMatchScoreboard", (int)ScoreboardOp.UpdateScores, rival, 0, 0, 0);
		Host.Frames(2);
		PressZ();
		Assert.Equal(new[] { PlayerPrefs.GetString("playerName"), "?" }, Reports().Where(r => r != "Rival").Take(2).ToArray());
		Click("ScoresButton");
		Assert.Contains("Kills: 1", Find("PlayerList").GetComponentsInChildren<Text>().Select(t => t.text));
		Click("ScoresButton");
		for (int i = 0; i < 6; i++)
			PhotonServer.ReceiveRPC(Match().photonView.viewID, "ReportKill", rival, PhotonNetwork.player, 3);
		Host.Frame();
		ScoreboardEntry first = Match().ScoresList()[0];
		Assert.Equal(rival, first.player);
		Assert.Equal(6, first.playerKills);
		Assert.True(Shown("Place2"));
		Host.RunSeconds(5.5f);
		Assert.Equal("2nd", Text("MPPlace"));
		Assert.True(Shown("MPRank2"));
		// Second place pays four parts, 3, 4, 0 and 10, totalling 17.
		Assert.Equal("3\n4\n0\n10", Text("MPcoinsText"));
		Assert.Equal("17", Text("MPtotalCoinsText"));
	}

	/// <summary>
	/// Pausing the app leaves the room and opens the multiplayer match-over menu.
	/// </summary>
	[Fact]
	public void PausingTheAppLeavesAnOnlineMatch()
	{
		Launch();
		HostGame();
		Host.Send("OnApplicationPause", true);
		Host.Frames(3);
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
	}

	/// <summary>
	/// The warning shows at 251 and is gone at 250, so only a ping above 250 shows it; each change
	/// gets 5 s to be noticed.
	/// </summary>
	[Fact]
	public void PingAbove250ShowsTheWarning()
	{
		Launch();
		HostGame();
		PhotonServer.Ping = 251;
		Host.RunSeconds(5f);
		Assert.True(Shown("BadPing"));
		PhotonServer.Ping = 250;
		Host.RunSeconds(5f);
		Assert.False(Shown("BadPing"));
	}

	/// <summary>
	/// A stored invite link joins its room even though private, the key is deleted after use, and
	/// the in-game invite shares a link ending with that room's name.
	/// </summary>
	[Fact]
	public void AnOpenedInviteLinkJoinsThatRoomAndInvitesShareTheLink()
	{
		Launch();
		AddRoom("Friends", Level.Level3, isPrivate: true);
		PlayerPrefs.SetString("UrlStr", "bbhaw://room=Friends");
		RunUntilPlaying();
		Assert.Equal("level_temple", Application.loadedLevelName);
		Assert.Equal("Friends", PhotonNetwork.room.name);
		Assert.False(PlayerPrefs.HasKey("UrlStr"));
		Click("InviteButton");
		Assert.Contains(Host.Log, l => l.StartsWith("Share") && l.EndsWith("http://games.example/bbhaw.html?room=Friends"));
	}
}
