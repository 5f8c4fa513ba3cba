/*
 * Registers one scene builder per level name and assembles a match scene when one runs. Build
 * places the cameras, an arena sized 6 plus 2 per level, the UI manager with its canvas, gameplay
 * panel and input, and the buttons wired by persistent listeners. The match manager then gets the
 * arena, the input and the gameplay panel. LevelProps.Build runs last because it finds objects
 * under the gameplay panel by name. Ui makes rect children and Click turns objects into buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using static LevelPrefabs;

/// <summary>
/// The match levels (one builder, the layout widening with the level): match manager, arena with
/// spawn points, pickup spawns and a cover wall, cameras, the gameplay interface and touch input.
/// </summary>
public static class LevelScenes
{
	/// <summary>
	/// A name's index becomes the level passed to Build, so this order sets the arena sizes 6, 8
	/// and 10.
	/// </summary>
	public static readonly string[] Names = { "level_city", "level_station", "level_temple" };

	public static void Register()
	{
		// The level prefabs register before any scene, so the coin at CoinPath exists when a
		// scene's BuildArena loads it.
		LevelPrefabs.Register();
		for (int i = 0; i < Names.Length; i++)
		{
			// The copy gives each lambda its own value; capturing i itself would hand every
			// builder the final value 3, past the end of Names.
			int level = i;
			Host.RegisterScene(Names[i], () => Build(level));
		}
	}

	static void Build(int level)
	{
		Cameras();
		// The size is 6 + 2 × level (6, 8, 10); the same expression goes to LevelProps.Build, and
		// both must change together.
		Arena arena = BuildArena(Obj("Arena", null), 6f + 2f * level);

		GameObject ui = Obj("UIManager", null), canvasObj = Ui("Canvas", ui);
		Canvas canvas = Add<Canvas>(canvasObj);
		// Each scene gets fixed view ids: the match manager 1, the arena 2 and this UI manager 3.
		Add<PhotonView>(ui, "viewIdField", 3);
		UIManager uiManager = ui.AddComponent<UIManager>();
		// The gameplay and objective panels start inactive; the input object is built active and
		// then deactivated.
		GameObject gameplay = Ui("GameplayUI", canvasObj, false), input = InputControls(canvasObj, canvas), objective = Ui("ObjectiveMessage", canvasObj, false);
		input.SetActive(false);

		GameObject hearts = Ui("Hearts", gameplay), scores = Ui("PlayerListScroll", gameplay, false), list = Ui("PlayerList", scores), entry = Ui("EntryProto", list, false);
		GameObject[] places = new GameObject[4];
		// Five hearts (Heart0 to Heart4) are made, but places takes only the first four passes,
		// Place1 to Place4; places[3] later supplies place4thText.
		for (int i = 0; i < 5; i++)
		{
			Ui<Image>("Heart" + i, hearts);
			if (i < places.Length)
			{
				places[i] = Ui("Place" + (i + 1), gameplay, false);
			}
		}
		// The entry prototype is inactive; its text fields are children of the prototype itself.
		Add<PlayerList>(list, "inviteEntry", Ui("InviteEntry", list), "populateOnEnable", true, "entryProto", Add<MatchInfoEntry>(entry, "visualTransform", Ui("Visual", entry).transform,
			"nameText", Ui<Text>("Name", entry), "killsText", Ui<Text>("Kills", entry), "deathsText", Ui<Text>("Deaths", entry), "aiText", Ui<Text>("AI", entry), "pingText", Ui<Text>("Ping", entry)));
		MultiplayerParts.Invites(canvasObj, list.GetComponent<PlayerList>());
		// The report prototypes are templates outside the scene, each with its own Text or Image
		// children.
		GameObject killReport = Template("KillReport"), join = Template("JoinReport"), leave = Template("LeaveReport");
		MenuScene.Set(uiManager, "gameplayUI", gameplay, "killReportProto", Add<KillReport>(killReport, "killerName", Ui<Text>("Killer", killReport), "killeeName", Ui<Text>("Killee", killReport), "killIcon", Ui<Image>("Icon", killReport)),
			"joinReportProto", Add<LeaveJoinReport>(join, "playerName", Ui<Text>("Name", join)), "leaveReportProto", Add<LeaveJoinReport>(leave, "playerName", Ui<Text>("Name", leave)),
			"playerListScroll", scores, "playerList", list.GetComponent<PlayerList>(), "placeGraphics", places, "place4thText", Ui<Text>("Text", places[3]),
			"waitingForPlayersObj", Ui("WaitingForPlayers", gameplay, false), "killReportList", Ui("KillReports", gameplay), "connectionFailureObj", Ui("ConnectionFailure", gameplay, false),
			"badPingObj", Ui("BadPing", gameplay, false), "spawningMessageObj", Ui("Spawning", gameplay), "objectiveMessage", Add<ObjectiveMessage>(objective, "text", Ui<Text>("Text", objective)),
			"heartIndicators", hearts, "coinsText", Ui<Text>("Coins", gameplay));

		GameObject special = Ui("SpecialButton", gameplay), inviteButton = Ui("InviteButton", gameplay), scoresButton = Ui("ScoresButton", gameplay);
		Click(special, Add<SpecialButton>(special, "radialImage", Ui<Image>("Radial", special)), "OnPressed");
		Click(inviteButton, Add<InviteButton>(inviteButton), "OnClick");
		inviteButton.AddComponent<DestroyInOfflineMode>();
		// The scores button is handed both the scores panel and the input object.
		Click(scoresButton, Add<ScoresButton>(scoresButton, "scoresList", scores, "inputManager", input), "OnPressed");
		GameObject respawn = Ui("RespawnButton", gameplay);
		respawn.AddComponent<DestroyInOfflineMode>();
		Click(respawn, uiManager, "RespawnButtonClicked");
		Click(Ui("EndGameButton", gameplay), uiManager, "EndGameButtonClicked");

		GameObject match = Obj("MatchManager", null);
		Add<PhotonView>(match, "viewIdField", 1);
		Add<MatchManager>(match, "arena", arena, "inputManager", input, "gameplayCanvas", gameplay);
		// Runs last, since it finds WaitingForPlayers and Spawning under the gameplay panel, which
		// exist only from the manager setup above.
		LevelProps.Build(level, 6f + 2f * level, gameplay);
	}

	/// <summary>
	/// The camera the player's follower carries, the interface camera and the touch source.
	/// </summary>
	public static void Cameras()
	{
		// The camera sits at (0, 12, -8) from the followed target and is pitched 55 degrees; the
		// line to the target drops 12 over 8, about 56.3 degrees, so the view points close to the
		// target.
		GameObject target = Obj("MainCameraTarget", null), cam = Obj("Main Camera", target, 0f, 12f, -8f), uiCam = Obj("UICamera", null);
		target.AddComponent<FollowPlayer>();
		cam.tag = "MainCamera";
		cam.transform.rotation = Quaternion.Euler(55f, 0f, 0f);
		cam.AddComponent<Camera>();
		cam.AddComponent<GameCamera>();
		uiCam.tag = "UICamera";
		// The interface camera is orthographic.
		Add<Camera>(uiCam, "orthographic", true);
		Obj("EasyTouch", null).AddComponent<EasyTouch>();
	}

	/// <summary>
	/// The twin sticks: the input manager with its thumb images on the canvas.
	/// </summary>
	public static GameObject InputControls(GameObject canvasObj, Canvas canvas)
	{
		GameObject input = Ui("InputManager", canvasObj);
		Add<InputManager>(input, "leftThumbImage", Ui<Image>("LeftThumb", input), "leftOrigin", Ui<Image>("LeftOrigin", input),
			"rightThumbImage", Ui<Image>("RightThumb", input), "rightOrigin", Ui<Image>("RightOrigin", input), "uiCanvas", canvas);
		return input;
	}

	static Arena BuildArena(GameObject arena, float size)
	{
		Add<PhotonView>(arena, "viewIdField", 2);
		SpawnPoint[] spawns = new SpawnPoint[4];
		PickupSpawn[] pickups = new PickupSpawn[3];
		// The cast and GetComponent need a GameObject at CoinPath; a null load makes GetComponent
		// throw.
		Pickup coin = ((GameObject)Resources.Load(CoinPath)).GetComponent<Pickup>();
		for (int i = 0; i < spawns.Length; i++)
		{
			// Spawn points sit at 45, 135, 225 and 315 degrees, size away from the center; for
			// size 6, i = 0 gives (4.24, 0, 4.24). LookRotation of the negated offset turns each
			// one to face the center.
			Vector3 at = Quaternion.Euler(0f, 90f * i + 45f, 0f) * Vector3.forward * size;
			GameObject s = Obj("SpawnPoint" + i, arena, at.x, 0f, at.z);
			s.transform.rotation = Quaternion.LookRotation(-at);
			Art("Marker", s);
			spawns[i] = Add<SpawnPoint>(s, "spawnParticles", new[] { s.AddComponent<ParticleSystem>() });
		}
		for (int i = 0; i < pickups.Length; i++)
		{
			// x is (i - 1) × size / 2, so for size 6 the three spawns sit at -3, 0 and 3, all at z
			// -3. Each holds one weighted entry, the coin with weight 1.
			pickups[i] = Add<PickupSpawn>(Obj("PickupSpawn" + i, arena, (i - 1) * size * 0.5f, 0f, -size * 0.5f),
				"availablePickups", Elements(typeof(PickupSpawn), "WeightedPickup", new[] { new object[] { "pickup", coin, "weight", 1f } }));
		}
		GameObject wall = Art("CoverWall", arena);
		// The wall is centered at 0.75 × size (4.5 for size 6), on the cover layer and tagged
		// Cover.
		wall.transform.localPosition = new Vector3(0f, 0.5f, size * 0.75f);
		wall.layer = CoverLayer;
		wall.tag = "Cover";
		Add<BoxCollider>(wall, "size", new Vector3(4f, 2f, 0.5f));
		return Add<Arena>(arena, "spawnPoints", spawns, "pickupSpawns", pickups);
	}

	public static GameObject Ui(string name, GameObject parent, bool active = true)
	{
		// MenuScene.Obj takes a Transform, so a null GameObject parent becomes a null Transform
		// and the object stays at the root.
		return MenuScene.Obj(name, parent != null ? parent.transform : null, active);
	}

	public static T Ui<T>(string name, GameObject parent) where T : Component
	{
		return Ui(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// Makes the object a button (or adds to its button) whose click calls target.method(argument).
	/// </summary>
	public static void Click(GameObject go, Object target, string method, object argument = null)
	{
		// An existing button is reused, so repeated calls add listeners to one button rather than
		// adding components.
		Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
		button.onClick.AddPersistentListener(target, method, argument);
	}
}
