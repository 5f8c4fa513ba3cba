using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static LevelPrefabs;

/// <summary>
/// The match levels (one builder, the layout widening with the level): match manager, arena with
/// spawn points, pickup spawns and a cover wall, cameras, the gameplay interface and touch input.
/// Each root is built inactive and woken once the whole scene stands, as a loaded scene is.
/// </summary>
public static class LevelScenes
{
	public static readonly string[] Names = { "level_city", "level_station", "level_temple" };

	public static void Register()
	{
		LevelPrefabs.Register();
		for (int i = 0; i < Names.Length; i++)
		{
			int level = i;
			Host.RegisterScene(Names[i], () => Build(level));
		}
	}

	static void Build(int level)
	{
		List<GameObject> roots = new List<GameObject>();
		System.Func<string, GameObject> root = name =>
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			roots.Add(go);
			return go;
		};

		GameObject target = root("MainCameraTarget"), cam = Obj("Main Camera", target, 0f, 12f, -8f);
		Add<FollowPlayer>(target);
		cam.tag = "MainCamera";
		cam.transform.rotation = Quaternion.Euler(55f, 0f, 0f);
		Add<Camera>(cam);
		Add<GameCamera>(cam);
		GameObject uiCam = root("UICamera");
		uiCam.tag = "UICamera";
		Add<Camera>(uiCam, "orthographic", true);
		Add<EasyTouch>(root("EasyTouch"));

		Arena arena = BuildArena(root("Arena"), 6f + 2f * level);

		GameObject ui = root("UIManager"), canvasObj = Obj("Canvas", ui, ui: true);
		Canvas canvas = Add<Canvas>(canvasObj);
		Add<PhotonView>(ui, "viewIdField", 3);
		UIManager uiManager = ui.AddComponent<UIManager>();
		GameObject gameplay = Ui("GameplayUI", canvasObj), input = Ui("InputManager", canvasObj);
		gameplay.SetActive(false);
		input.SetActive(false);
		Add<InputManager>(input, "leftThumbImage", Image(input, "LeftThumb"), "leftOrigin", Image(input, "LeftOrigin"),
			"rightThumbImage", Image(input, "RightThumb"), "rightOrigin", Image(input, "RightOrigin"), "uiCanvas", canvas);

		GameObject hearts = Ui("Hearts", gameplay), scores = Ui("PlayerListScroll", gameplay), list = Ui("PlayerList", scores);
		scores.SetActive(false);
		for (int i = 0; i < 5; i++)
		{
			Image(hearts, "Heart" + i);
		}
		GameObject entry = Ui("EntryProto", list), invite = Ui("InviteEntry", list), objective = Ui("ObjectiveMessage", canvasObj);
		entry.SetActive(false);
		objective.SetActive(false);
		Add<MatchInfoEntry>(entry, "visualTransform", Ui("Visual", entry).transform, "nameText", Text(entry, "Name"), "killsText", Text(entry, "Kills"),
			"deathsText", Text(entry, "Deaths"), "aiText", Text(entry, "AI"), "pingText", Text(entry, "Ping"));
		Add<PlayerList>(list, "entryProto", entry.GetComponent<MatchInfoEntry>(), "inviteEntry", invite, "populateOnEnable", true);

		GameObject killReport = Template("KillReport"), join = Template("JoinReport"), leave = Template("LeaveReport");
		Add<KillReport>(killReport, "killerName", Text(killReport, "Killer"), "killeeName", Text(killReport, "Killee"), "killIcon", Image(killReport, "Icon"));
		Add<LeaveJoinReport>(join, "playerName", Text(join, "Name"));
		Add<LeaveJoinReport>(leave, "playerName", Text(leave, "Name"));

		GameObject[] places = new GameObject[4];
		for (int i = 0; i < places.Length; i++)
		{
			places[i] = Ui("Place" + (i + 1), gameplay);
		}
		Set(uiManager, "gameplayUI", gameplay, "killReportProto", killReport.GetComponent<KillReport>(), "joinReportProto", join.GetComponent<LeaveJoinReport>(),
			"leaveReportProto", leave.GetComponent<LeaveJoinReport>(), "playerListScroll", scores, "playerList", list.GetComponent<PlayerList>(),
			"placeGraphics", places, "place4thText", Text(places[3], "Text"), "waitingForPlayersObj", Hidden("WaitingForPlayers", gameplay),
			"killReportList", Ui("KillReports", gameplay), "connectionFailureObj", Hidden("ConnectionFailure", gameplay), "badPingObj", Hidden("BadPing", gameplay),
			"spawningMessageObj", Ui("Spawning", gameplay), "objectiveMessage", Add<ObjectiveMessage>(objective, "text", Text(objective, "Text")),
			"heartIndicators", hearts, "coinsText", Text(gameplay, "Coins"));

		GameObject special = Ui("SpecialButton", gameplay), inviteButton = Ui("InviteButton", gameplay), scoresButton = Ui("ScoresButton", gameplay);
		Click(special, Add<SpecialButton>(special, "radialImage", Image(special, "Radial")), "OnPressed");
		Click(inviteButton, Add<InviteButton>(inviteButton), "OnClick");
		Add<DestroyInOfflineMode>(inviteButton);
		Click(scoresButton, Add<ScoresButton>(scoresButton, "scoresList", scores, "inputManager", input), "OnPressed");
		Click(Ui("RespawnButton", gameplay), uiManager, "RespawnButtonClicked");
		Click(Ui("EndGameButton", gameplay), uiManager, "EndGameButtonClicked");

		GameObject match = root("MatchManager");
		Add<PhotonView>(match, "viewIdField", 1);
		Add<MatchManager>(match, "arena", arena, "inputManager", input, "gameplayCanvas", gameplay);

		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
	}

	static Arena BuildArena(GameObject arena, float size)
	{
		Add<PhotonView>(arena, "viewIdField", 2);
		SpawnPoint[] spawns = new SpawnPoint[4];
		PickupSpawn[] pickups = new PickupSpawn[3];
		Pickup coin = ((GameObject)Resources.Load(CoinPath)).GetComponent<Pickup>();
		for (int i = 0; i < spawns.Length; i++)
		{
			Vector3 at = Quaternion.Euler(0f, 90f * i + 45f, 0f) * Vector3.forward * size;
			GameObject s = Obj("SpawnPoint" + i, arena, at.x, 0f, at.z);
			s.transform.rotation = Quaternion.LookRotation(-at);
			Art("Marker", s);
			spawns[i] = Add<SpawnPoint>(s, "spawnParticles", new[] { Add<ParticleSystem>(s) });
		}
		for (int i = 0; i < pickups.Length; i++)
		{
			pickups[i] = Add<PickupSpawn>(Obj("PickupSpawn" + i, arena, (i - 1) * size * 0.5f, 0f, -size * 0.5f),
				"availablePickups", new object[] { new object[] { "pickup", coin, "weight", 1f } });
		}
		GameObject wall = Art("CoverWall", arena);
		wall.transform.localPosition = new Vector3(0f, 0.5f, size * 0.4f);
		wall.layer = CoverLayer;
		wall.tag = "Cover";
		Add<BoxCollider>(wall, "size", new Vector3(4f, 2f, 0.5f));
		return Add<Arena>(arena, "spawnPoints", spawns, "pickupSpawns", pickups);
	}

	static GameObject Ui(string name, GameObject parent)
	{
		return Obj(name, parent, ui: true);
	}

	static GameObject Hidden(string name, GameObject parent)
	{
		GameObject go = Ui(name, parent);
		go.SetActive(false);
		return go;
	}

	static Image Image(GameObject parent, string name)
	{
		return Ui(name, parent).AddComponent<Image>();
	}

	static Text Text(GameObject parent, string name)
	{
		return Ui(name, parent).AddComponent<Text>();
	}

	/// <summary>
	/// Makes the object a button whose click calls target.method.
	/// </summary>
	static void Click(GameObject go, Object target, string method)
	{
		go.AddComponent<Button>().onClick.AddPersistentListener(target, method);
	}
}
