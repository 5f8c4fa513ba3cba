/*
 * Drives the in-match HUD as a scene singleton. Awake stores the instance and Start attaches the
 * canvas to the UI camera. Start also destroys the heart indicators when not in offline mode,
 * which turns the heart methods into no-ops. Match code calls the public methods to show the
 * objective, ping and connection warnings, final place, hearts, coins and the player list.
 * ReportKill is an RPC that adds kill-feed entries, and ReportLeaveJoin adds leave and join
 * entries to the same list; each entry destroys itself after killReportDuration. The respawn
 * button is throttled and asks the master and all clients to handle the local player's death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : Photon.PunBehaviour
{
	/// <summary>
	/// Seconds each kill, join or leave entry stays before it is destroyed.
	/// </summary>
	private const float killReportDuration = 2f;
	private const float killReportSpacing = 40f;
	private const float killReportSpeed = 10f;
	/// <summary>
	/// Minimum seconds between accepted respawn clicks.
	/// </summary>
	private const float minRespawnButtonPeriod = 3f;

	[SerializeField] private GameObject gameplayUI;
	[SerializeField] private KillReport killReportProto;
	[SerializeField] private LeaveJoinReport joinReportProto;
	[SerializeField] private LeaveJoinReport leaveReportProto;
	[SerializeField] private GameObject playerListScroll;
	[SerializeField] private PlayerList playerList;
	[SerializeField] private GameObject[] placeGraphics;
	[SerializeField] private Text place4thText;
	[SerializeField] private GameObject waitingForPlayersObj;
	[SerializeField] private GameObject killReportList;
	[SerializeField] private GameObject connectionFailureObj;
	[SerializeField] private GameObject badPingObj;
	[SerializeField] private GameObject spawningMessageObj;
	[SerializeField] private ObjectiveMessage objectiveMessage;
	[SerializeField] private GameObject heartIndicators;
	[SerializeField] private Text coinsText;

	private List<KillReport> killReports;
	private List<KillReport> killReportsToRemove;

	/// <summary>
	/// Set in Awake, so Instance returns null until a UIManager has woken.
	/// </summary>
	private static UIManager instance;

	private float lastRespawnButtonTime;

	public static UIManager Instance()
	{
		return instance;
	}

	public void ShowObjectiveMessage(int targetKills)
	{
		objectiveMessage.gameObject.SetActive(true);
		// Offline mode is the AI match, so targetKills is ignored there.
		if (NetworkManagerTorrinex.IsInOfflineMode())
		{
			objectiveMessage.SetText("Kill the enemy AI!");
		}
		else
		{
			objectiveMessage.SetText("First to " + targetKills.ToString() + " wins!");
		}
	}

	public void ShowGameplayUI()
	{
		gameplayUI.SetActive(true);
	}

	public void OnConnectionFail()
	{
		connectionFailureObj.SetActive(true);

		// The failure notice stays up for five seconds before the match is ended locally.
		StartCoroutine(WaitThenQuit(5f));
	}

	IEnumerator WaitThenQuit(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		MatchManager.Instance().LocalEndMatch(true);
	}

	public void ShowHidePingWarning(int ping)
	{
		if (badPingObj == null)
		{
			return;
		}

		// A ping above 250 shows the warning; 250 or lower hides it.
		if (ping > 250)
		{
			badPingObj.SetActive(true);
		}
		else
		{
			badPingObj.SetActive(false);
		}
	}

	public void HideSpawnMessage()
	{
		spawningMessageObj.SetActive(false);
	}

	void Awake()
	{
		instance = this;
		killReports = new List<KillReport>();
		killReportsToRemove = new List<KillReport>();
	}

	void Start()
	{
		Camera uiCam = GameObject.FindGameObjectWithTag("UICamera").GetComponentInChildren<Camera>();
		Canvas canvas = GetComponentInChildren<Canvas>();
		canvas.worldCamera = uiCam;

        if (!NetworkManagerTorrinex.IsInOfflineMode() && heartIndicators != null)
        {
            Destroy(heartIndicators);
        }
	}

	public void ResetHeartIndicator()
	{
		if (heartIndicators == null)
		{
			return;
		}

		foreach (Transform child in heartIndicators.transform)
		{
			child.gameObject.SetActive(true);
		}
	}

	public void SetHeartIndicator(int hearts)
	{
		if (heartIndicators == null)
		{
			return;
		}

		// All children are hidden first and then the first hearts children, in hierarchy order,
		// are re-enabled; with five children and hearts = 2 only the first two show, and zero or a
		// negative value leaves all hidden.
		foreach (Transform child in heartIndicators.transform)
		{
			if (child == heartIndicators.transform)
			{
				continue;
			}
			child.gameObject.SetActive(false);
		}

		int count = 0;
		foreach (Transform child in heartIndicators.transform)
		{
			if (child == heartIndicators.transform)
			{
				continue;
			}
			if (count < hearts)
			{
				child.gameObject.SetActive(true);
				count++;
			}
			else
			{
				break;
			}
		}
	}

	public void UpdateCoinCount()
	{
		if (coinsText != null)
		{
			// If the NumCoins key was never saved, 0 is shown.
			if (PlayerPrefs.HasKey("NumCoins"))
			{
				coinsText.text = PlayerPrefs.GetInt("NumCoins").ToString();
			}
			else
			{
				coinsText.text = "0";
			}
		}
	}

	public void ShowWaitingForPlayers()
	{
		if (waitingForPlayersObj == null)
		{
			return;
		}
		waitingForPlayersObj.SetActive(true);
	}

	public void HideWaitingForPlayers()
	{
		if (waitingForPlayersObj == null)
		{
			return;
		}
		waitingForPlayersObj.SetActive(false);
	}

	public void ClosePlayerList()
	{
		playerListScroll.SetActive(false);
	}

	public void RefreshPlayerList(List<ScoreboardEntry> scores)
	{
		// A hidden list is not updated here, so it must be repopulated when it is shown again.
		if (playerList.isActiveAndEnabled)
		{
			playerList.Populate(scores);
		}
	}

	public void RefreshPlayerList(ScoreboardEntry score)
	{
		if (playerList.isActiveAndEnabled)
		{
			playerList.Refresh(score);
		}
	}

	void OnEnable()
	{
		// Copies every current kill report into the removal list each time the UI is enabled.
		if (killReports != null && killReportsToRemove != null)
		{
			killReportsToRemove.Clear();
			foreach (KillReport info in killReports)
			{
				killReportsToRemove.Add(info);
			}
		}

		// Every place graphic is hidden on enable, so a previous result is not shown again.
		foreach (GameObject obj in placeGraphics)
		{
			obj.SetActive(false);
		}

		UpdateCoinCount();
	}

	[PunRPC]
	public void ReportKill(PhotonPlayer killer, PhotonPlayer killee, int killType)
	{
		// Reports that arrive while this UI object is inactive are dropped, not queued.
		if (!gameObject.GetActive())
			return;

		KillReport report = Instantiate<KillReport>(killReportProto);
		report.transform.SetParent(killReportList.transform, false);
		// A missing player is shown as "?", and the int is cast back to KillType.
		report.SetContents(killer != null ? killer.name : "?", killee != null ? killee.name : "?", (KillType)killType);

        Destroy(report.gameObject, killReportDuration);
	}

	public void ReportLeaveJoin(PhotonPlayer player, bool join)
	{
		LeaveJoinReport report = Instantiate<LeaveJoinReport>(join ? joinReportProto : leaveReportProto);
		report.transform.SetParent(killReportList.transform, false);
		report.SetContents(player.name);

		Destroy(report.gameObject, killReportDuration);
	}

	public void ShowPlace(int place)
	{
		// Converts the 1-based place to an index: place 2 shows placeGraphics[1], place 5 shows
		// placeGraphics[3] with the text "5th", and a place of 0 or below shows nothing.
		place--;

		if (place >= 0)
		{
			if (place < 3)
			{
				placeGraphics[place].SetActive(true);
			}
			else
			{
				placeGraphics[3].SetActive(true);
				place4thText.text = (place + 1) + "th";
			}
		}
	}

	public void RespawnButtonClicked()
	{
		// lastRespawnButtonTime starts at 0, so clicks are ignored until three seconds of
		// Time.time have passed, and then for three seconds after each accepted click.
		if (Time.time < lastRespawnButtonTime + minRespawnButtonPeriod)
		{
			return;
		}
		lastRespawnButtonTime = Time.time;

		SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);

		foreach (NetworkedPlayer player in FindObjectsOfType<NetworkedPlayer>())
		{
			// Only the first locally owned player that is not an AI is handled. A death is
			// reported to the master only if that player is still alive, but Die is sent to all
			// clients either way.
			if (player.photonView.owner == PhotonNetwork.player && !(player is AIPlayer))
			{
				if (player.isAlive)
				{
					MatchManager.Instance().photonView.RPC("ReportDeath", PhotonTargets.MasterClient, player.photonView.owner);
				}
				player.photonView.RPC("Die", PhotonTargets.All, true);

                // Flushes the queued RPCs at once rather than waiting for Photon's next regular
                // send.
                PhotonNetwork.SendOutgoingCommands();

				break;
			}
		}
	}

	public void EndGameButtonClicked()
	{
		SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
		playerListScroll.SetActive(false);
		MatchManager.Instance().LocalEndMatch(true);
	}

	public void InviteButtonClicked()
	{
		if (PhotonNetwork.room != null)
		{
			// Invites carry the current room name, so they are only sent while in a room.
			InviteManager.Instance().SendInvites(PhotonNetwork.room.name);
		}
	}
}
