/*
 * Plays single-player levels from the first scene and checks level props by their positions,
 * timings, colours and one-shot sounds. Play launches, empties the shared heard set and hooks each
 * frame start to collect the "One shot audio" sources alive then, so Heard can count plays of a
 * clip by name. Tests advance the host clock with Host.Frame, RunSeconds or Until loops that steer
 * the player on every step, then assert on scene parts looked up by name. Dispose runs after each
 * test, calling LiftFingers before AssertNoExceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;
using static TutorialTests;

/// <summary>
/// The props and animated bits of the levels, seen in single-player matches a new user starts.
/// </summary>
public class LevelPropsTests : IDisposable
{
	public void Dispose()
	{
		LiftFingers();
		AssertNoExceptions();
	}

	private static NetworkedPlayer Me
	{
		get { return NetworkedPlayer.myPlayer; }
	}

	/// <summary>
	/// Static, so all tests share it and Play clears it before each match; a HashSet, so a source
	/// seen on many frames is kept once.
	/// </summary>
	private static readonly HashSet<AudioSource> heard = new HashSet<AudioSource>();

	/// <summary>A new user starts a single-player match on level 1 to 3 and is spawned.</summary>
	private static void Play(int level)
	{
		Launch();
		heard.Clear();
		// AudioSource.PlayClipAtPoint makes a temporary object named "One shot audio" for each
		// play, so gathering those at every frame start records each one-shot sound alive at that
		// moment.
		Host.OnFrameStart += () => heard.UnionWith(UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.name == "One shot audio"));
		Click("SinglePlayerButton");
		Click("SPLevel" + level);
		Until(() => Me != null && Me.isAlive, 5f, "spawn");
	}

	/// <summary>How many times a sound was played at a point of the level.</summary>
	private static int Heard(string clip)
	{
		// Counts sources, not frames: two plays of one clip make two objects and give 2, while one
		// object seen over ten frames gives 1.
		return heard.Count(a => a.clip.name == clip);
	}

	private static Transform Part(string name)
	{
		return Find(name).transform;
	}

	/// <summary>
	/// Walks to the station's sliding door until its open sound is heard, then away until the close
	/// sound, checking the door halves, the single sound per event and the camera target.
	/// </summary>
	[Fact]
	public void OnTheStationTheSnowDoorOpensForThePlayerAndTheCameraFollows()
	{
		Play(2);
		Transform target = Part("MainCameraTarget"), door = Part("SlidingDoor"), right = Part("RightDoor"), left = Part("LeftDoor");
		float height = target.position.y;
		Vector3 start = Me.transform.position;
		Until(() =>
		{
			Steer(door.position);
			return Heard("Gameplay_SnowDoor_Open") > 0;
		}, 10f, "walk to the door");
		Steer(Me.transform.position);
		// Stopping as soon as the open sound is first heard bounds the trigger range: the player
		// must be 3.5 to 3.75 units from the door and over 3 units from spawn, and the camera
		// target within 6 units of the player's spot raised to the target's start height.
		Assert.InRange(Vector3.Distance(Me.transform.position, door.position), 3.5f, 3.75f);
		Assert.True(Vector3.Distance(start, Me.transform.position) > 3f);
		Assert.InRange(Vector3.Distance(target.position, new Vector3(Me.transform.position.x, height, Me.transform.position.z)), 0f, 6f);
		// Given 0.6 s the halves slide from ±0.75 to ±2.25 in local x, 1.5 units each, and the
		// open sound still counts 1, so standing in range does not replay it.
		Host.RunSeconds(0.6f);
		Assert.Equal(-2.25f, right.localPosition.x, 3);
		Assert.Equal(2.25f, left.localPosition.x, 3);
		Assert.Equal(1, Heard("Gameplay_SnowDoor_Open"));

		Until(() =>
		{
			Steer(door.position + Vector3.forward * 6f);
			return Heard("Gameplay_SnowDoor_Close") > 0;
		}, 5f, "walk away");
		Steer(Me.transform.position);
		Host.RunSeconds(0.6f);
		Assert.Equal(-0.75f, right.localPosition.x, 3);
		Assert.Equal(0.75f, left.localPosition.x, 3);
		Assert.Equal(1, Heard("Gameplay_SnowDoor_Close"));

		// Aiming leans the camera target toward the aim.
		Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f), phase = TouchPhase.Began });
		Host.Frame();
		Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(Screen.width * 0.95f, Screen.height * 0.5f), phase = TouchPhase.Moved });
		// A touch begun at 75% of screen width and dragged to 95% is held for 2 s; the target must
		// end over 3 units to the player's right without leaving its height.
		Host.RunSeconds(2f);
		Assert.True(target.position.x - Me.transform.position.x > 3f);
		Assert.Equal(height, target.position.y);
	}

	/// <summary>
	/// Level n walks on grounds[n - 1], so levels 1, 2 and 3 expect the Grass, Snow and Sand clips.
	/// </summary>
	[Fact]
	public void FootstepsSoundTheGroundOfTheLevelAndAlternate()
	{
		string[] grounds = { "Grass", "Snow", "Sand" };
		for (int level = 1; level <= grounds.Length; level++)
		{
			Play(level);
			string ground = "Footstep_" + grounds[level - 1];
			Until(() =>
			{
				Steer(Me.transform.position + Vector3.right * 5f);
				// Three steps in all; Tock twice and Tick once afterwards shows the steps
				// alternate starting with Tock.
				return Heard(ground + "_Tock_Double") + Heard(ground + "_Tick_Double") == 3;
			}, 3f, "walk three steps");
			Steer(Me.transform.position);
			Assert.Equal(2, Heard("Footstep_" + grounds[level - 1] + "_Tock_Double"));
			Assert.Equal(1, Heard("Footstep_" + grounds[level - 1] + "_Tick_Double"));
		}
	}

	/// <summary>
	/// Checks that a spawn marker stays hidden, turns green while reserved, refuses a second
	/// reservation and turns white, plays particles and frees itself after DoSpawn.
	/// </summary>
	[Fact]
	public void SpawnPointsHideTheirMarkersAndHoldAReservationUntilUsed()
	{
		Play(1);
		// Skips any point within 1 unit of the player, leaving the one just spawned at aside.
		SpawnPoint point = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().First(p => Vector3.Distance(p.transform.position, Me.transform.position) > 1f);
		Renderer marker = point.GetComponentInChildren<Renderer>();
		Assert.False(marker.enabled);
		// The first Reserve takes the point and the second is refused while it is held; after
		// DoSpawn a new Reserve succeeds again.
		Assert.True(point.Reserve());
		Assert.False(point.Reserve());
		Assert.Equal(Color.green, marker.material.color);
		point.DoSpawn();
		Assert.Equal(Color.white, marker.material.color);
		Assert.True(point.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(point.Reserve());
	}

	/// <summary>
	/// Samples props after set times on level 1: the rising spawn effect, a turning fan, a
	/// scrolling screen texture, a billboard facing the camera, timed messages, a pulsing text
	/// colour and bobbing health particles.
	/// </summary>
	[Fact]
	public void AnimatedBitsTurnFaceRecolourCycleScrollHideAndGoOnTime()
	{
		Play(1);
		Assert.True(Find("ObjectiveMessage").activeSelf);
		Transform effect = Me.transform.Find("SpawnEffect(Clone)");
		float y = effect.position.y;
		Transform fan = Part("Fan"), billboard = Part("Billboard");
		Material screen = Part("Screen").GetComponent<Renderer>().material;
		Vector3 facing = fan.forward;
		Vector2 offset = screen.mainTextureOffset;
		Host.RunSeconds(0.5f);
		Assert.True(effect.position.y > y);
		// Rates from the 0.5 s step: the fan turns 45°, i.e. 90° a second, and the screen offset
		// moves 0.5 in x and 0.25 in y, 1 and 0.5 a second.
		Assert.Equal(45f, Vector3.Angle(facing, fan.forward), 1);
		Assert.Equal(0.5f, screen.mainTextureOffset.x - offset.x, 3);
		Assert.Equal(0.25f, screen.mainTextureOffset.y - offset.y, 3);
		Vector3 toCamera = Camera.main.transform.position - billboard.position;
		// The camera direction is flattened to the ground, so the billboard must face the camera
		// turning only about the vertical axis, within 1°.
		Assert.True(Vector3.Angle(billboard.forward, new Vector3(toCamera.x, 0f, toCamera.z)) < 1f);
		Host.RunSeconds(0.6f);
		// Unity's Object converts to false once destroyed, so the spawn effect is gone by 1.1 s;
		// the objective message is hidden by 3.1 s.
		Assert.False(effect);
		Host.RunSeconds(2f);
		Assert.False(Find("ObjectiveMessage").activeSelf);

		UIManager.Instance().ShowWaitingForPlayers();
		Text waiting = Find("WaitingForPlayers").GetComponentInChildren<Text>();
		string first = waiting.text;
		// Waits for one change, then the text holds 0.45 s later and has changed by 0.55 s, so the
		// waiting text steps about every half second.
		Until(() => waiting.text != first, 0.6f, "next text");
		string second = waiting.text;
		Host.RunSeconds(0.45f);
		Assert.Equal(second, waiting.text);
		Host.RunSeconds(0.1f);
		Assert.NotEqual(second, waiting.text);
		Find("Spawning").SetActive(true);
		Host.Frame();
		// Expected colour uses t = Time.time - Host.DeltaTime, one step back; at sin(4t) = 0 it
		// lies halfway between white and yellow. Only blue is compared, the channel where the two
		// differ most.
		Color pulse = Color.Lerp(Color.white, Color.yellow, (Mathf.Sin(4f * (Time.time - Host.DeltaTime)) + 1f) * 0.5f), shown = Find("Spawning").GetComponentInChildren<Text>().color;
		Assert.Equal(pulse.b, shown.b, 3);

		Transform heal = Me.transform.Find("HealthParticles");
		Host.RunSeconds(0.5f);
		// The health particles bob as sin(4t)/2, between -0.5 and 0.5 in local y, with t taken one
		// step back as above.
		Assert.Equal(Mathf.Sin((Time.time - Host.DeltaTime) * 4f) / 2f, heal.localPosition.y, 4);
	}
}
