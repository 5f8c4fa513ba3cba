using UnityEngine;
using UnityEngine.UI;
using static LevelPrefabs;

/// <summary>
/// The props a level carries beside its arena: the ground's footstep zone (the station is snowy, with
/// a sliding snow door players open, the temple sandy; elsewhere the default grass), a turning fan,
/// a billboard turned to the camera with a scrolling screen, and over the play area a cycling waiting
/// message and a pulsing spawn message.
/// </summary>
public static class LevelProps
{
	public const int FootstepLayer = 15;

	public static void Build(int level, float size, GameObject gameplay)
	{
		GameObject props = Obj("Props", null);
		if (level > 0)
		{
			GameObject zone = Obj("FootstepZone", props, 0f, 0.5f, 0f);
			zone.layer = FootstepLayer;
			Add<BoxCollider>(zone, "isTrigger", true, "size", new Vector3(4f * size, 1f, 4f * size));
			zone.AddComponent<FootstepZone>().surfaceType = level == 1 ? SurfaceType.Snow : SurfaceType.Sand;
		}
		if (level == 1)
		{
			GameObject door = Obj("SlidingDoor", props, 0f, 0f, -size - 2f);
			GameObject right = Art("RightDoor", door), left = Art("LeftDoor", door);
			right.transform.localPosition = Vector3.left * 0.75f;
			left.transform.localPosition = Vector3.right * 0.75f;
			Add<SlidingDoor>(door, "triggerMask", (LayerMask)(1 << PlayersLayer), "triggerRadius", 3f, "moveAmount", 1.5f, "moveTime", 0.5f,
				"rightDoor", right.transform, "leftDoor", left.transform);
		}
		Add<KeepRotating>(Art("Fan", props), "degreesPerSecond", 90f).transform.localPosition = new Vector3(-size, 3f, size);
		GameObject billboard = Art("Billboard", props);
		billboard.transform.localPosition = new Vector3(size, 2f, size);
		billboard.AddComponent<FaceCamera>();
		Add<TextureScroll>(Art("Screen", billboard), "verticalSpeed", 0.5f);

		Transform ui = gameplay.transform;
		Text waiting = Message(ui.Find("WaitingForPlayers"), "");
		Add<TextSwitcher>(waiting.gameObject, "text", waiting, "period", 0.5f,
			"texts", new[] { "Waiting for players", "Waiting for players.", "Waiting for players..", "Waiting for players..." });
		Message(ui.Find("Spawning"), "Spawning");
		Add<SinColor>(ui.Find("Spawning").gameObject, "colorA", Color.white, "colorB", Color.yellow, "speed", 4f);
	}

	/// <summary>
	/// A message line over the play area, letting touches through to the sticks.
	/// </summary>
	static Text Message(Transform parent, string text)
	{
		GameObject go = MenuScene.Obj("Text", parent);
		go.AddComponent<GraphicIgnoreRaycast>();
		return Add<Text>(go, "text", text);
	}
}
