using UnityEngine;
using UnityEngine.UI;
using static LevelPrefabs;
using static LevelScenes;

/// <summary>
/// The Tutorial scene: the tutorial manager with its five prompts (each dismissed by its button), the
/// tip text, the special button, the waypoint with its trigger and the path line, the spawns of the
/// practice holograms, an arena of two spawn points behind the start, cameras and touch input. No
/// match manager: the tutorial is a room of its own.
/// </summary>
public static class TutorialScene
{
	public const string Name = "Tutorial", HologramPath = "Prefabs/HologramEnemy";

	public static void Register()
	{
		GameObject effect = Template("HologramEffect");
		effect.AddComponent<ParticleSystem>();
		Add<DestroyAfter>(effect, "after", 1f);
		GameObject holo = Template("HologramEnemy");
		holo.layer = PlayersLayer;
		Art("Hologram", holo);
		Add<SphereCollider>(holo, "center", new Vector3(0f, 0.75f, 0f), "radius", 0.75f);
		Add<HologramEnemy>(holo, "spawnEffect", effect, "dieEffect", effect,
			"spawnSound", AudioClip.Create("HologramSpawn", 22050, 1, 44100, false), "dieSound", AudioClip.Create("HologramDie", 22050, 1, 44100, false));
		Host.RegisterPrefab(HologramPath, holo);
		Host.RegisterScene(Name, Build);
	}

	static void Build()
	{
		Cameras();
		GameObject arena = Obj("Arena", null);
		Add<PhotonView>(arena, "viewIdField", 2);
		SpawnPoint[] spawns = new SpawnPoint[2];
		for (int i = 0; i < spawns.Length; i++)
		{
			GameObject s = Obj("SpawnPoint" + i, arena, 6f * i - 3f, 0f, -6f);
			Art("Marker", s);
			spawns[i] = Add<SpawnPoint>(s, "spawnParticles", new[] { s.AddComponent<ParticleSystem>() });
		}
		Add<Arena>(arena, "spawnPoints", spawns);

		GameObject canvasObj = Ui("Canvas", null);
		Canvas canvas = canvasObj.AddComponent<Canvas>();
		InputControls(canvasObj, canvas);
		TutorialManager manager = Obj("TutorialManager", null).AddComponent<TutorialManager>();
		GameObject[] prompts = new GameObject[5];
		for (int i = 0; i < prompts.Length; i++)
		{
			prompts[i] = Ui("Prompt" + (i + 1), canvasObj, false);
			prompts[i].AddComponent<Image>();
			GameObject ok = Ui("Prompt" + (i + 1) + "Ok", prompts[i]);
			Click(ok, prompts[i], "SetActive", false);
			if (i == prompts.Length - 1)
			{
				// The last prompt's button also leaves the tutorial, as the quit button does.
				Click(ok, manager, "Quit");
			}
		}
		Click(Ui("QuitButton", canvasObj), manager, "Quit");
		Text tip = Ui<Text>("TipText", canvasObj);
		tip.gameObject.AddComponent<GraphicIgnoreRaycast>();
		GameObject special = Ui("SpecialButton", canvasObj, false);
		Click(special, Add<SpecialButton>(special, "radialImage", Ui<Image>("Radial", special)), "OnPressed");
		Click(special, manager, "SpecialPressed");
		special.AddComponent<TutorialButton>();
		GameObject specialBg = Ui("SpecialButtonBG", canvasObj, false);
		specialBg.AddComponent<Image>();

		GameObject course = Obj("Course", null), waypoint = Obj("Waypoint", course);
		waypoint.SetActive(false);
		Art("Marker", waypoint);
		Add<SphereCollider>(waypoint, "isTrigger", true, "radius", 1f);
		waypoint.AddComponent<Rigidbody>();
		waypoint.AddComponent<TutorialWaypoint>();
		LineRenderer path = Obj("Path", course).AddComponent<LineRenderer>();
		path.enabled = false;

		MenuScene.Set(manager, "prompt1", prompts[0], "prompt2", prompts[1], "prompt3", prompts[2], "prompt4", prompts[3], "prompt5", prompts[4],
			"tipText", tip, "spButton", special, "spButtonBg", specialBg, "waypoint1", waypoint, "pathRenderer", path, "canvas", canvas,
			"hologramEnemyPrefab", Resources.Load(HologramPath), "hologramSpawn1", Obj("HologramSpawn1", course, -4f, 0f, 6f).transform,
			"hologramSpawn2", Obj("HologramSpawn2", course, 0f, 0f, 7f).transform, "hologramSpawn3", Obj("HologramSpawn3", course, 4f, 0f, 6f).transform);
	}
}
