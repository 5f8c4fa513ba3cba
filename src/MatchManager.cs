/*
 * Runs one networked match per scene, from creating or joining a room through play, scoring and
 * the match-over screens. Static settings from SetupMatch drive Start, which creates or joins the
 * room and starts coroutines for ping reports, the connect timeout, master takeover and respawn
 * checks. The master client scores kills through RPCs that every client applies to its own
 * scoreboard list. State changes arrive as ChangeMatchState RPCs, and each client reacts locally.
 * Leaving the app, a failed join or leaving the room ends the match locally and removes player
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

public class MatchManager : Photon.PunBehaviour {

	public enum MatchState { Lobby, AwaitPlayers, WARMUP, Play, EndPlay, PostPlay, LocalPostPlay }

	private const float endMatchTime = 5f;
	
	/// <summary>
	/// Set by SetupMatch before the match scene loads and read by LoadLevel and Start, so
	/// SetupMatch must run first.
	/// </summary>
	private static Level levelToLoad;
	private static string roomToJoin;
	private static int matchDuration = -1;
	private static bool createMatch = true;
	private static bool createPrivate;
	private static int createCapacity;
	/// <summary>
	/// Copied into the room's "kills" property when this client creates the room.
	/// </summary>
	private static int createKills = 6;
	
	public Arena arena;
	public MatchState matchState;
	[SerializeField]
	private GameObject inputManager;
	
	[SerializeField]
	private GameObject gameplayCanvas;

	/// <summary>
	/// Set in Awake, so Instance() returns the most recently awakened manager.
	/// </summary>
	private static MatchManager matchManager;
	
	/// <summary>
	/// Kept sorted by SortScores after each change, and replaced with a new list on each sort, so a
	/// list returned earlier by ScoresList goes stale.
	/// </summary>
	private List<ScoreboardEntry> scoreboardEntries = new List<ScoreboardEntry>();
	public bool didConnect;
	/// <summary>
	/// Read from the room's "kills" property in OnJoinedRoom and never set below 6.
	/// </summary>
	private int killsToWin = 6;
	/// <summary>
	/// Copy of the scoreboard taken on entering EndPlay, before ResetMatchScoreboard zeroes the
	/// live entries; used for place, stats and the match-over menus.
	/// </summary>
	private List<ScoreboardEntry> lastMatchScores;

	public string debug = string.Empty;

	//Handle android odd pause behavior
	bool android_applicationInFocus = true;
	bool android_applicationPaused = false;
	/// <summary>
	/// Set when LocalEndMatch leaves the room; passed negated to the multiplayer match-over menu.
	/// </summary>
	bool hasLeftMatch;
	
	public static MatchManager Instance()
	{
		return matchManager;
	}
	
	public static void LoadLevel()
	{
		ConnectingPrompt.Show();
		LevelManager.LoadLevel(levelToLoad);
	}
	
	void Awake()
	{
		matchManager = this;
	}
	
	void Start()
	{
		PhotonNetwork.player.name = PlayerPrefs.GetString("playerName");
		
		if (!createMatch)
		{
			PhotonNetwork.JoinRoom(roomToJoin);
			
		}
		else
		{
			// Create a room
			ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
			customProperties.Add("level", (int)levelToLoad);
			customProperties.Add("private", createPrivate);
			customProperties.Add("kills", createKills);
			RoomOptions roomOptions = new RoomOptions();
			roomOptions.isOpen = true;
			roomOptions.isVisible = true;
			// A capacity of 0 or less falls back to the level's default capacity.
			roomOptions.maxPlayers = (byte)(createCapacity > 0 ? createCapacity : LevelManager.GetDefaultCapacity(levelToLoad));
			roomOptions.customRoomProperties = customProperties;
			// These three keys are listed for the lobby so room listings can read level, privacy
			// and kill target without joining.
			roomOptions.customRoomPropertiesForLobby = new string[] { "level", "private", "kills" };
			PhotonNetwork.CreateRoom(roomToJoin, roomOptions, TypedLobby.Default);
		}
		
		// The ping period passed in is endMatchTime, so pings are reported every 5 seconds.
		StartCoroutine(ReportPingLoop(endMatchTime));
		StartCoroutine(ConnectWait());
		StartCoroutine(StealMasterCheck());
		StartCoroutine(GuaranteeSpawns());

		if (NetworkManagerTorrinex.IsInOfflineMode())
		{
			UIManager.Instance().ShowObjectiveMessage(0);
		}
	}
	
	
	//Gurantees you have a player associated with you so you don't get stuck
	IEnumerator GuaranteeSpawns()
	{
		// Counts consecutive one-second ticks in which the match is in Play and the local player
		// exists but is dead.
		int iterationsSinceAlive = 0;
		while (true)
		{
			if (matchState == MatchState.Play && NetworkedPlayer.myPlayer != null && !NetworkedPlayer.myPlayer.isAlive)
				iterationsSinceAlive++;
			else iterationsSinceAlive = 0;

			// The 7th dead tick in a row asks the master to respawn the local player, then the
			// count restarts.
			if (iterationsSinceAlive > 6)
			{
				if (NetworkedPlayer.myPlayer != null)
					Arena.Current().photonView.RPC("RequestSpawn", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID);
				iterationsSinceAlive = 0;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	private IEnumerator StealMasterCheck()
	{
		// If no ChangeMatchState has arrived after 2 seconds, this client is still in Lobby, so it
		// makes itself master and moves to AwaitPlayers locally, without an RPC.
		yield return new WaitForSeconds(2f);
		if (matchState == MatchState.Lobby)
		{
			PhotonNetwork.SetMasterClient(PhotonNetwork.player);
			ChangeMatchState((int)MatchState.AwaitPlayers);
		}
	}

	public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.player == newMasterClient)
        {
        }
    }

	IEnumerator ConnectWait()
	{
		// OnJoinedRoom sets didConnect, so if no room was joined within 5 seconds, players are
		// removed, the "Empty" scene loads and a connectivity prompt shows.
		yield return new WaitForSeconds(5f);
		if (!didConnect)
		{
			CleanUp();
			Application.LoadLevel("Empty");
			ConnectivityPrompt.Show();
		}
	}

	IEnumerator ReportPingLoop(float period)
	{
		while (true)
		{
			yield return new WaitForSeconds(period);
			// The loop stops for good once the client is out of a room or offline.
			if (!PhotonNetwork.inRoom || NetworkManagerTorrinex.IsInOfflineMode())
				yield break;

			int _ping = PhotonNetwork.GetPing();

			photonView.RPC("ReportPing", PhotonTargets.All, PhotonNetwork.player, _ping);

			UIManager.Instance().ShowHidePingWarning(_ping);
		}
	}

	public List<ScoreboardEntry> ScoresList()
	{
		return scoreboardEntries;
	}
    
	[PunRPC]
	void ReportDeath(PhotonPlayer player)
	{
		// Only the master scores, and only while in Play; the death count goes out to all clients
		// as a full entry with deaths plus one.
		if (!PhotonNetwork.isMasterClient)
			return;
		if (matchState != MatchState.Play)
			return;
		ScoreboardEntry entry = new ScoreboardEntry();
		bool hasEntry = false;
		foreach (var curEntry in scoreboardEntries)
		{
			if (curEntry.player == player)
			{
				entry = curEntry;
				hasEntry = true;
				break;
			}
		}
		// A player with no scoreboard entry gets no death recorded here.
		if (hasEntry)
		{
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, player, entry.playerKills, entry.aiKills, entry.deaths + 1);
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	IEnumerator WaitThenCaptureKill(NetworkedPlayer p1, NetworkedPlayer p2, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if (p1 == null || p2 == null)
			yield break;
		// Camera sits 4 units behind p1, away from p2, with the direction yawed randomly by up to
		// 20 degrees either way and raised 2 units; it aims at the midpoint raised 0.5.
		KillCaptureCamera.Capture(p1.transform.position - Quaternion.Euler(0f, UnityEngine.Random.Range(-20f, 20f), 0f) * (p2.transform.position - p1.transform.position).normalized * 4f + Vector3.up * 2f,
		(p1.transform.position + p2.transform.position) * 0.5f + Vector3.up * 0.5f, true);
	}
	
	[PunRPC]
	void ReportKill(PhotonPlayer killer, PhotonPlayer killee, int killType)
	{
		// A killType of 3, 4 or 5 counts as a player kill; any other value counts as an AI kill.
		bool isKillingBlow = killType == 4 || killType == 3 || killType == 5;
		// Only the killer's client starts a kill capture, using its own non-AI player and the
		// victim's player object.
		if (killer == PhotonNetwork.player)
		{
			NetworkedPlayer winner = null;
			NetworkedPlayer loser = null;
			NetworkedPlayer[] allPlayers = FindObjectsOfType<NetworkedPlayer>();
			for (int i = 0; i < allPlayers.Length; i++)
			{
				if (allPlayers[i].photonView.owner == killer && !(allPlayers[i] is AIPlayer))
					winner = allPlayers[i];
				else if (allPlayers[i].photonView.owner == killee)
					loser = allPlayers[i];
			}

			if (UnityEngine.Random.Range(0, 2) == 0)
			{ //50% chance to swap the capture viewpoint
				NetworkedPlayer temp = winner;
				winner = loser;
				loser = temp;
			}

			if (winner != null && loser != null)
				StartCoroutine(WaitThenCaptureKill(winner, loser, 0.5f));
		}
		
		if (!PhotonNetwork.isMasterClient)
			return;
		// Outside Play and EndPlay, the master hands master status to the killee (or the killer if
		// the killee is absent or is this client) and forwards the same report to that player.
		if (matchState != MatchState.Play && matchState != MatchState.EndPlay)
		{
			if (killee != null && killee != PhotonNetwork.player)
			{
				PhotonNetwork.SetMasterClient(killee);
				photonView.RPC("ReportKill", killee, killer, killee, killType);
			}
			else if (killer != null && killer != PhotonNetwork.player)
			{
				PhotonNetwork.SetMasterClient(killer);
				photonView.RPC("ReportKill", killer, killer, killee, killType);
			}
			return;
		}
		// In EndPlay, kills are ignored after the forwarding check above.
		if (matchState != MatchState.Play)
			return;
		bool shouldEndMatch = false;

		ScoreboardEntry killerEntry = new ScoreboardEntry();
		bool hasKillerEntry = false;
		foreach (var curEntry in scoreboardEntries)
		{
			if (curEntry.player == killer)
			{
				killerEntry = curEntry;
				hasKillerEntry = true;
				break;
			}
		}

		ScoreboardEntry killeeEntry = new ScoreboardEntry();
		bool hasKilleeEntry = false;
		foreach (var curEntry in scoreboardEntries)
		{
			if (curEntry.player == killee)
			{
				killeeEntry = curEntry;
				hasKilleeEntry = true;
				break;
			}
		}

		// Example: with killsToWin 6, a killer at 5 player kills reaches 6 and ends the match.
		if (isKillingBlow && hasKillerEntry && killerEntry.playerKills + 1 >= killsToWin)
		{
			shouldEndMatch = true;
		}

		if (hasKillerEntry)
		{
			// In a room with one player and fewer than 3 AIs, every 6th AI kill (6, 12, ...) adds
			// another AI.
			if (!isKillingBlow && (killerEntry.aiKills + 1) % 6 == 0 && PhotonNetwork.room.playerCount == 1 && FindObjectsOfType<AIPlayer>().Length < 3)
			{
				AIPlayer.Create();
			}

			// Scores are sent as absolute totals, and every client, the master included, applies
			// them in UpdateMatchScoreboard.
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killer, killerEntry.playerKills + (isKillingBlow ? 1 : 0), killerEntry.aiKills + (isKillingBlow ? 0 : 1), killerEntry.deaths);
		}
		else if (killer != null)
		{
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killer, isKillingBlow ? 1 : 0, isKillingBlow ? 0 : 1, 0);
		}
		if (isKillingBlow)
		{
			if (hasKilleeEntry)
			{
				photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killee, killeeEntry.playerKills, killeeEntry.aiKills, killeeEntry.deaths + 1);

				if (NetworkManagerTorrinex.IsInOfflineMode() && killee == PhotonNetwork.player)
				{
					// Offline, hearts shown are 5 minus deaths; example: 4 earlier deaths leaves 0
					// hearts and ends the match.
					UIManager.Instance().SetHeartIndicator(5 - (killeeEntry.deaths + 1));
					if (killeeEntry.deaths == 4)
					{
						shouldEndMatch = true;
					}
				}
			}
			else
			{
				// A killee with no entry is given one death, so 4 hearts remain.
				photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killee, 0, 0, 1);

				if (killee == PhotonNetwork.player)
				{
					UIManager.Instance().SetHeartIndicator(4);
				}
			}
		}

		if (killer != null)
		{
			UIManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, killer, killee, killType);
		}

		if (shouldEndMatch)
		{
			// EndMatch is started only on the master, since only the master gets this far.
			StartCoroutine(EndMatch());
		}
		
		PhotonNetwork.SendOutgoingCommands();
	}
	
	/// <summary>
	/// The master broadcasts EndPlay, waits endMatchTime, then resets scores and broadcasts
	/// PostPlay; clients snapshot scores on EndPlay, before the reset arrives.
	/// </summary>
	IEnumerator EndMatch()
	{
		photonView.RPC("ChangeMatchState", PhotonTargets.All, (int)MatchState.EndPlay);
		PhotonNetwork.SendOutgoingCommands();
		yield return new WaitForSeconds(endMatchTime);
		photonView.RPC("ResetMatchScoreboard", PhotonTargets.All);
		photonView.RPC("ChangeMatchState", PhotonTargets.All, (int)MatchState.PostPlay);
		PhotonNetwork.SendOutgoingCommands();
	}
	
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// Each client sends the newcomer only its own entry, so the newcomer assembles the full
		// scoreboard from every client.
		for (int i = 0; i < scoreboardEntries.Count; i++)
		{
			if (scoreboardEntries[i].player == PhotonNetwork.player)
			{
				photonView.RPC("UpdateMatchScoreboard", newPlayer, (int) ScoreboardOp.UpdateScores, scoreboardEntries[i].player, scoreboardEntries[i].playerKills, scoreboardEntries[i].aiKills, scoreboardEntries[i].deaths);
			}
		}
		
		// The master removes its AIs once a real player joins and tells the newcomer to wait for
		// players.
		if (PhotonNetwork.isMasterClient)
		{
			// Remove AIs
			AIPlayer[] ais = FindObjectsOfType<AIPlayer>();
			for (int i = 0; i < ais.Length; ++i)
			{
				ais[i].Die(false);
				PhotonNetwork.Destroy(ais[i].gameObject);
			}
			
			photonView.RPC("ChangeMatchState", newPlayer, (int)MatchState.AwaitPlayers);
		}

		UIManager.Instance().HideWaitingForPlayers();
		// At exactly 2 players, the objective is shown and the local players are reset for the
		// real match.
		if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount == 2)
		{
			UIManager.Instance().ShowObjectiveMessage(killsToWin);
			NetworkedPlayer.ResetMyPlayers();
		}

		PhotonNetwork.SendOutgoingCommands();

		//Post Player list notification
		UIManager.Instance().ReportLeaveJoin(newPlayer, true);
	}
	
	public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		// The entry is removed locally at once; the master also broadcasts the removal.
		UpdateMatchScoreboard((int)ScoreboardOp.Remove, player, 0,0,0);
		
		if (!PhotonNetwork.isMasterClient)
			return;

		photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.Remove, player, 0,0,0);
		
		// With the master alone, AIs are added and the waiting prompt shows.
		if (PhotonNetwork.playerList.Length <= 1)
		{
			CreateAIs();

			UIManager.Instance().ShowWaitingForPlayers();
		}

		PhotonNetwork.SendOutgoingCommands();

		//Post Player list notification
		UIManager.Instance().ReportLeaveJoin(player, false);
	}
	
	public override void OnJoinedRoom()
	{
		didConnect = true;
		MenusManager.Instance().CloseAllMenus();
		if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties["kills"] != null)
		{
			// Kill targets below 6 are raised to 6.
			killsToWin = (int)PhotonNetwork.room.customProperties["kills"];
			if (killsToWin < 6)
				killsToWin = 6;
		}
		// Every joiner announces itself to all clients with a zeroed entry.
		photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, PhotonNetwork.player, 0,0,0);
		// The master starts the room in AwaitPlayers and spawns AIs; other joiners only show the
		// objective and reset their players.
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("ChangeMatchState", PhotonTargets.All, (int)MatchState.AwaitPlayers);
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, PhotonNetwork.player, 0, 0, 0);
			CreateAIs();
			UIManager.Instance().ShowWaitingForPlayers();
		}
		else
		{
			UIManager.Instance().ShowObjectiveMessage(killsToWin);
			NetworkedPlayer.ResetMyPlayers();
		}
		
		arena.Initialize();
		CaptureManager.Reset();

		PhotonNetwork.SendOutgoingCommands();
	}

	private void CreateAIs()
	{
		AIPlayer.Create();
	}
	
	public void PrintScoreboard()
	{
		foreach (ScoreboardEntry entry in scoreboardEntries)
		{
			Debug.Log(entry.player.ID + ": " + entry.playerKills);
		}		
	}

	[PunRPC]
	public void ChangeMatchState(int state)
	{
		// Repeating the current state does nothing, so a duplicate RPC leaves the state's effects
		// unrepeated.
		if ((int)matchState == state)
			return;
		//Can't go back to AwaitPlayers state when we end a match offline
		if (matchState == MatchState.LocalPostPlay && state == (int)MatchState.AwaitPlayers)
			return;
		
		matchState = (MatchState)state;
		switch (matchState)
		{
			case MatchState.Play:
				// Each client spawns only the players it owns.
				foreach (NetworkedPlayer player in FindObjectsOfType(typeof(NetworkedPlayer)) as NetworkedPlayer[])
				{
					if (player.photonView.isMine)
						player.RequestSpawn();
				}
				MenusManager.Instance().CloseAllMenus();
				inputManager.SetActive(true);
				gameplayCanvas.SetActive(true);
				InputManager.Instance().Reset();

				break;
			case MatchState.EndPlay:
				if (lastMatchScores == null)
					lastMatchScores = new List<ScoreboardEntry>();
				lastMatchScores.Clear();
				// Snapshot of the sorted scoreboard, taken before ResetMatchScoreboard zeroes it.
				lastMatchScores = new List<ScoreboardEntry>(scoreboardEntries);
				foreach (ScoreboardEntry score in lastMatchScores)
				{
					if (score.player == PhotonNetwork.player)
					{
						GameServiceManager.Instance.IncrKills(score.playerKills);
						
						break;
					}
				}
				
				// A win counts only if the snapshot holds more than one entry and this player is
				// first in it.
				if (lastMatchScores.Count > 1 && MyPlace() == 1)
				{
					GameServiceManager.Instance.IncrWins();
					// Record selected character's win
					var eventParameters = new Dictionary<string,object>();
					eventParameters.Add("character", NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.GetBody() != null ? NetworkedPlayer.myPlayer.GetBody().Id() : "null");
					Analytics.CustomEvent("matchWin", eventParameters);
				}
				
				// Record character played
				{
					var eventParameters = new Dictionary<string,object>();
					eventParameters.Add("character", NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.GetBody() != null ? NetworkedPlayer.myPlayer.GetBody().Id() : "null");
					Analytics.CustomEvent("matchPlay", eventParameters);
				}
				
				// Play Audio Upon being done
				SoundManager.PlaySound2D(GameSound.Gameplay_MatchEnd, 1.0f);
				if (!NetworkManagerTorrinex.IsInOfflineMode())
					UIManager.Instance().ShowPlace(MyPlace());
				
				UIManager.Instance().ClosePlayerList();
				
				// Fallback in case the master's PostPlay never arrives.
				StartCoroutine(EnsurePostPlay());
				break;	
			case MatchState.PostPlay:
				foreach (NetworkedPlayer player in FindObjectsOfType(typeof(NetworkedPlayer)) as NetworkedPlayer[])
				{
					if (player.photonView.isMine)
					{
						// Each client kills its own players on all clients.
						player.photonView.RPC("Die", PhotonTargets.All, false);
						PhotonNetwork.SendOutgoingCommands();
					}
				}
				
				if (lastMatchScores != null)
				{
					foreach (ScoreboardEntry score in lastMatchScores)
					{
						if (score.player == PhotonNetwork.player)
						{
							GameServiceManager.Instance.IncrAIKills(score.aiKills);
							break;
						}
					}
				}
				
				inputManager.SetActive(false);
				gameplayCanvas.SetActive(false);
				if (NetworkManagerTorrinex.IsInOfflineMode())
				{
					MenusManager.Instance().OpenMenu(MenuType.SP_MATCH_OVER);
					MenuMatchOverSP.Instance().Populate(lastMatchScores, true, true);
				}
				else
				{
					MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);
					MenuMatchOverMP.Instance().Populate(lastMatchScores, true, true);
				}
				
				KillCaptureCamera.SaveCapture();
				
				ObjectPoolManager.Instance.Purge();
				break;
			default:
				break;
		}
	}
	
	
	/// <summary>
	/// Pause and focus changes are handled by whichever callback arrives first: this one acts only
	/// while the app still has focus, and OnApplicationFocus acts only while it is not paused.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		android_applicationPaused = pause;

		if (!android_applicationInFocus) return;
		
		if (!pause)
		{
			ShareButton.isSharing = false;
		}

		if (pause)
		{
			Pickup.KillAllPickups();
		}
		
		// Going to the background online, outside ads and sharing, leaves the room and ends the
		// match locally.
		if(pause && !AdController.inAd && !AdController.inInterstitialAd && !ShareButton.isSharing && !PhotonNetwork.offlineMode)
		{
			LocalEndMatch(true); // LeaveRoom if not in Offline Mode
		}
		else if(!pause && PhotonNetwork.inRoom) // Reset some stuff
		{
			PhotonNetwork.FetchServerTimestamp();
		}
		
		if(!pause && PhotonNetwork.isMasterClient)
		{
			// On resume the master spawns a new pickup, since pickups were cleared when the app
			// went to the background.
			Arena.Current().photonView.RPC("SpawnNewPickup", PhotonTargets.All);
			PhotonNetwork.SendOutgoingCommands();
		}
		
		// Cleared after each pause change, so the interstitial exemption covers one pause change
		// only.
		AdController.inInterstitialAd = false;
	}
	
	void OnApplicationFocus(bool focus)
	{
		android_applicationInFocus = focus;

		if (android_applicationPaused) return;

		if (focus)
		{
			ShareButton.isSharing = false;
		}
		
		if (!focus)
		{
			Pickup.KillAllPickups();
		}
		
		if(!focus && !AdController.inAd && !AdController.inInterstitialAd && !ShareButton.isSharing && !PhotonNetwork.offlineMode)
		{
			LocalEndMatch(true); // LeaveRoom if not in Offline Mode
		}
		else if(focus && PhotonNetwork.inRoom) // Reset some stuff
		{
			PhotonNetwork.FetchServerTimestamp();
		}
		
		if(focus && PhotonNetwork.isMasterClient)
		{
			Arena.Current().photonView.RPC("SpawnNewPickup", PhotonTargets.All);
			PhotonNetwork.SendOutgoingCommands();
		}		
		
		AdController.inInterstitialAd = false;
	}
	
	/// <summary>
	/// Returns the 1-based position of the local player in lastMatchScores, or 0 if absent; since
	/// the snapshot is sorted, 1 means most player kills.
	/// </summary>
	int MyPlace()
	{
		if (lastMatchScores != null)
		{
			for (int i = 0; i < lastMatchScores.Count; ++i)
			{
				if (lastMatchScores[i].player == PhotonNetwork.player)
					return i + 1;
			}
		}
		return 0;
	}
	
	IEnumerator EnsurePostPlay()
	{
		// Waits one second longer than the master's EndMatch delay.
		yield return new WaitForSeconds(endMatchTime + 1f);
		
		// It's possible a message from another player has
		// ended the match earlier. Only end the match if the
		// match is still ongoing.
		if (matchState == MatchState.EndPlay)
		{
			ResetMatchScoreboard();
			ChangeMatchState((int)MatchState.PostPlay);
		}
	}
	
	/// <summary>
	/// Zeroes kills and deaths but keeps every entry and its ping.
	/// </summary>
	[PunRPC]
	void ResetMatchScoreboard()
	{
		// Reset kills to 0
		for (int i = 0; i < scoreboardEntries.Count; ++i)
		{
			ScoreboardEntry entry = scoreboardEntries[i];
			entry.playerKills = 0;
			entry.aiKills = 0;
			entry.deaths = 0;
			scoreboardEntries[i] = entry;
		}
	}

	[PunRPC]
	void ReportPing(PhotonPlayer player, int ping)
	{
		if (player == null)
			return;

		// Ping changes refresh only that entry in the UI and do not resort the list.
		for (int i = 0; i < scoreboardEntries.Count; i++)
		{
			if (scoreboardEntries[i].player == player)
			{
				ScoreboardEntry changedEntry = scoreboardEntries[i];
				changedEntry.ping = ping;
				scoreboardEntries[i] = changedEntry;
				UIManager.Instance().RefreshPlayerList(changedEntry);
				break;
			}
		}
	}
	
	
	[PunRPC]
	void UpdateMatchScoreboard(int scoreboardOp, PhotonPlayer player, int playerKills, int aiKills, int deaths)
	{
		// A null player with Remove purges every entry whose player is null; with any other op it
		// is ignored.
		if (player == null)
		{
			//Remove all entries null entries
			if (scoreboardOp == (int)ScoreboardOp.Remove)
			{
				List<ScoreboardEntry> toRemove = new List<ScoreboardEntry>();
				foreach (ScoreboardEntry entry in scoreboardEntries)
				{
					if (entry.player == null)
					{
						toRemove.Add(entry);
					}
				}
				
				foreach (ScoreboardEntry removeNull in toRemove)
				{
					scoreboardEntries.Remove(removeNull);
				}
			}
			return;
		}

		switch ((ScoreboardOp) scoreboardOp)
		{
		case ScoreboardOp.UpdateScores:
			// Existing entries are overwritten with the given totals; otherwise a new entry with
			// ping 0 is appended.
			for (int i = 0; i < scoreboardEntries.Count; ++i)
			{
				if (scoreboardEntries[i].player == player)
				{
					ScoreboardEntry entry = scoreboardEntries[i];
					entry.playerKills = playerKills;
					entry.aiKills = aiKills;
					entry.deaths = deaths;
					scoreboardEntries[i] = entry;
					
					SortScores();
					UIManager.Instance().RefreshPlayerList(scoreboardEntries);
					return;
				}
			}
			
			ScoreboardEntry newEntry = new ScoreboardEntry();
			newEntry.player = player;
			newEntry.playerKills = playerKills;
			newEntry.aiKills = aiKills;
			newEntry.deaths = deaths;
			newEntry.ping = 0;			
			scoreboardEntries.Add(newEntry);
			
			SortScores();
			UIManager.Instance().RefreshPlayerList(scoreboardEntries);
			break;
		case ScoreboardOp.Remove:
			// Remove key
			for (int i = 0; i < scoreboardEntries.Count; ++i)
			{
				if (scoreboardEntries[i].player == player)
				{
					scoreboardEntries.RemoveAt(i);
					SortScores();
					UIManager.Instance().RefreshPlayerList(scoreboardEntries);
					return;
				}
			}
			break;
		default:
			break;
		}
	}
	
	
	/// <summary>
	/// Insertion sort by player kills descending, ties by fewer deaths; entries whose player is not
	/// in the room are dropped. Example: A(3 kills, 1 death), B(5, 2), C(3, 0) gives B, C, A.
	/// </summary>
	private void SortScores()
	{
		if (scoreboardEntries.Count > 0)
		{
			List<PhotonPlayer> players = new List<PhotonPlayer>(PhotonNetwork.playerList);
			List<ScoreboardEntry> sortedScores = new List<ScoreboardEntry>();
			foreach (ScoreboardEntry entry in scoreboardEntries)
			{
				if (!players.Contains(entry.player)) continue;
				
				int indexToInsert = -1;
				for (int index = 0; index < sortedScores.Count; ++index)
				{
					if (entry.playerKills > sortedScores[index].playerKills)
					{
						indexToInsert = index;
					}
					else if (entry.playerKills == sortedScores[index].playerKills)
					{
						// With equal kills and equal deaths, the newer entry goes ahead of the
						// older one.
						if (entry.deaths <= sortedScores[index].deaths)
						{
							indexToInsert = index;
						}
					}
					
					if (indexToInsert != -1)
					{
						break;
					}
				}
				
				if (indexToInsert == -1)
				{
					sortedScores.Add(entry);
				}
				else
				{
					sortedScores.Insert(indexToInsert, entry);
				}
			}
			scoreboardEntries = sortedScores;
		}
	}
	
	#region Join/Create List Handling
	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		CleanUp();
		Application.LoadLevel("Empty");
		// The error text is the second element when present.
		JoinFailPrompt.Show(codeAndMsg.Length >= 2 ? (string)codeAndMsg[1] : "Unknown error");
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		CleanUp();
		Application.LoadLevel("Empty");
		JoinFailPrompt.Show(codeAndMsg.Length >= 2 ? (string)codeAndMsg[1] : "Unknown error");
		ServerList serverList = ServerList.Instance();
		// A room that could not be joined is dropped from the server list.
		if (serverList != null)
			serverList.RemoveListing(roomToJoin);
	}
	
	public override void OnLeftRoom()
	{
		CleanUp();
	}
	
	/// <summary>
	/// Must be called before LoadLevel so Start reads these values.
	/// </summary>
	public static void SetupMatch(string room, Level level, bool create, bool isPrivate = false, int capacity = 0, int kills = 6)
	{
		roomToJoin = room;
		levelToLoad = level;
		createMatch = create;
		createPrivate = isPrivate;
		createCapacity = capacity;
		createKills = kills;
	}
	#endregion
	
	public void LocalEndMatch(bool disconnect = false)
	{
		if (disconnect && !NetworkManagerTorrinex.IsInOfflineMode())
		{
			PhotonNetwork.LeaveRoom();
			hasLeftMatch = true;
		}

		// Set directly rather than through ChangeMatchState, so a later AwaitPlayers RPC is
		// refused.
		matchState = MatchState.LocalPostPlay;
		foreach (NetworkedPlayer player in FindObjectsOfType(typeof(NetworkedPlayer)) as NetworkedPlayer[])
		{
			if (player.photonView.isMine)
			{
				player.photonView.RPC("Die", PhotonTargets.All, false);
				PhotonNetwork.SendOutgoingCommands();
			}
		}
		foreach (ScoreboardEntry score in scoreboardEntries)
		{
			if (score.player == PhotonNetwork.player)
			{
				GameServiceManager.Instance.IncrAIKills(score.aiKills);
				break;
			}
		}
		inputManager.SetActive(false);
		gameplayCanvas.SetActive(false);
		if (NetworkManagerTorrinex.IsInOfflineMode())
		{
			MenusManager.Instance().OpenMenu(MenuType.SP_MATCH_OVER);
			MenuMatchOverSP.Instance().Populate(scoreboardEntries, true, false);
			// Offline, scores are zeroed after the menu has been filled, for the next local match.
			ResetMatchScoreboard();
		}
		else
		{
			MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);
			MenuMatchOverMP.Instance().Populate(scoreboardEntries, !hasLeftMatch, false);
		}
		
		KillCaptureCamera.SaveCapture();
		
		ObjectPoolManager.Instance.Purge();
	}
	
	/// <summary>
	/// Destroys every NetworkedPlayer object on this client with Unity's local Destroy.
	/// </summary>
	public void CleanUp()
	{
		// Remove local players
		NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
		for (int i = 0; i < players.Length; ++i)
		{
			Destroy(players[i].gameObject);
		}
	}
}
