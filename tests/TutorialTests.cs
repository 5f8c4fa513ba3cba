/*
 * Plays the tutorial end to end through simulated keys, touches and clicks on the test host,
 * checking scenes, prompts, the path line and the saved done flag. Each test starts with
 * StartTutorial, which launches, enters the tutorial scene and dismisses the first prompt. Later
 * steps drive the shared local player through Steer and ShootDown and advance by dismissing
 * numbered prompts. AssertBackAtStart checks the return to the start menu. xUnit calls Dispose
 * after every test, so each test also checks for exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// The tutorial, tried as a new user would: the first scene's tutorial button, prompts
/// dismissed by their buttons, moves by keys, aim and fire by the right stick.
/// </summary>
public class TutorialTests : IDisposable
{
	public void Dispose()
	{
		AssertNoExceptions();
	}

	private static NetworkedPlayer Me
	{
		get { return NetworkedPlayer.myPlayer; }
	}

	private static bool Shown(string name)
	{
		return Find(name).activeInHierarchy;
	}

	private static bool Exists(string name)
	{
		// Unlike Shown, this needs no exact GameObject and just asks whether any object of that
		// name is found, since Unity's FindObjectsOfType skips inactive objects.
		return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
	}

	/// <summary>Runs frames until the condition holds, failing after the given game seconds.</summary>
	internal static void Until(Func<bool> done, float seconds, string what)
	{
		Assert.True(TestHost.Until(done, seconds), "timed out: " + what);
	}

	/// <summary>Holds the move keys toward a point (W/S along z, A/D along x); none when there.</summary>
	internal static void Steer(Vector3 to)
	{
		Vector3 d = to - Me.transform.position;
		// A 0.3 dead zone on each axis keeps the player from jittering near the goal; for example,
		// d = (0.2, 0, -1) holds only S, and Steer(Me.transform.position) releases all four keys.
		Input.SetKey(KeyCode.W, d.z > 0.3f);
		Input.SetKey(KeyCode.S, d.z < -0.3f);
		Input.SetKey(KeyCode.D, d.x > 0.3f);
		Input.SetKey(KeyCode.A, d.x < -0.3f);
	}

	/// <summary>
	/// The stick centre sits three quarters across and halfway up the screen, computed once when
	/// the class is first used.
	/// </summary>
	private static readonly Vector2 stick = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);

	private static void Touch(Vector2 at, TouchPhase phase)
	{
		// fingerId stays 1 for Began, Moved and Ended so the game sees one continuous touch.
		Input.SetTouches(new Touch { fingerId = 1, position = at, phase = phase });
		Host.Frame();
	}

	/// <summary>
	/// Holds the right stick toward each target (screen right is +x, up is +z, in fractions of the
	/// screen) until none is left.
	/// </summary>
	private static void ShootDown(Func<Component[]> targets, float seconds, string what)
	{
		Touch(stick, TouchPhase.Began);
		Until(() =>
		{
			Component t = targets().FirstOrDefault();
			Vector3 d = t == null ? Vector3.zero : t.transform.position - Me.transform.position;
			// Steps back from a target that comes too close to aim at.
			Steer(Me.transform.position - (t != null && d.magnitude < 2f ? d + Vector3.right : Vector3.zero));
			if (d != Vector3.zero)
			{
				d.Normalize();
				// The stick is pushed a tenth of the screen toward the target: a target straight
				// along +x moves the touch 0.1 × width to the right.
				Input.SetTouches(new Touch { fingerId = 1, position = stick + new Vector2(d.x * Screen.width, d.z * Screen.height) * 0.1f, phase = TouchPhase.Moved });
			}
			return t == null;
		}, seconds, what);
		Touch(stick, TouchPhase.Ended);
	}

	private static void Dismiss(string prompt)
	{
		// Waits for the prompt, then checks that it stays up for 2 s with no input, and that
		// clicking its Ok button hides it at once.
		Until(() => Shown(prompt), 3f, prompt);
		Host.RunSeconds(2f);
		Assert.True(Shown(prompt));
		Click(prompt + "Ok");
		Assert.False(Shown(prompt));
	}

	/// <summary>A short press of a key, then time to stop.</summary>
	private static void Tap(KeyCode key)
	{
		Input.SetKey(key, true);
		Host.Frame();
		Input.SetKey(key, false);
		// The pause lets the player come to a stop before the caller measures how far it moved.
		Host.RunSeconds(0.2f);
	}

	/// <summary>A new user taps the tutorial button and dismisses the first prompt; the waypoint shows.</summary>
	private static void StartTutorial()
	{
		Launch();
		Click("TutorialYes");
		Host.Frames(3);
		Assert.Equal("Tutorial", Application.loadedLevelName);
		Dismiss("Prompt1");
		Until(() => Shown("Waypoint"), 5f, "waypoint");
	}

	private static void AssertBackAtStart()
	{
		Host.Frames(2);
		Assert.Equal("Empty", Application.loadedLevelName);
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.False(TutorialManager.inTutorial);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<NetworkedPlayer>());
	}

	[Fact]
	public void NewUserPlaysTheTutorialThroughAndIsNotAskedAgain()
	{
		StartTutorial();
		Vector3 waypoint = Find("Waypoint").transform.position;
		LineRenderer path = Find("Path").GetComponent<LineRenderer>();
		Assert.True(path.enabled);
		// The path begins at the player, raised to height 1, and ends one unit above the waypoint.
		Assert.Equal(new Vector3(Me.transform.position.x, 1f, Me.transform.position.z), path.GetPosition(0));
		Assert.Equal(waypoint + Vector3.up, path.GetPosition(path.positionCount - 1));
		Until(() => { Steer(waypoint); return !Shown("Waypoint"); }, 10f, "walk to the waypoint");
		// Releases all move keys once the waypoint is reached, and the path is then turned off.
		Steer(Me.transform.position);
		Host.Frame();
		Assert.False(path.enabled);

		Dismiss("Prompt2");
		// Three holograms must spawn, and all of them must be shot within 20 s; their effect stays
		// until Prompt3 is dismissed.
		Until(() => UnityEngine.Object.FindObjectsOfType<HologramEnemy>().Length == 3, 3f, "holograms");
		ShootDown(UnityEngine.Object.FindObjectsOfType<HologramEnemy>, 20f, "holograms");
		Assert.True(Exists("HologramEffect(Clone)"));

		Dismiss("Prompt3");
		Assert.False(Exists("HologramEffect(Clone)"));
		Assert.True(Shown("SpecialButtonBG"));
		Host.RunSeconds(2f);
		// Prompt4 stays hidden until the special button has been used.
		Assert.False(Shown("Prompt4"));
		// A finger held on the special button, then lifted: the release clicks it.
		GameObject special = Find("SpecialButton");
		TutorialButton button = special.GetComponent<TutorialButton>();
		Host.PointerDown(special);
		Host.RunSeconds(0.5f);
		Assert.True(button.isPressed);
		// The radial is full while the button is held and empty again after release.
		Assert.Equal(1f, Find("Radial").GetComponent<UnityEngine.UI.Image>().fillAmount);
		Host.PointerUp(special);
		Assert.False(button.isPressed);
		Assert.Equal(0f, Find("Radial").GetComponent<UnityEngine.UI.Image>().fillAmount);
		Dismiss("Prompt4");
		Until(() => UnityEngine.Object.FindObjectsOfType<AIPlayer>().Any(a => a.isAlive), 5f, "bot");
		ShootDown(() => UnityEngine.Object.FindObjectsOfType<AIPlayer>().Where(a => a.isAlive).ToArray(), 60f, "bot fight");
		Assert.True(Me.isAlive);

		Until(() => Shown("Prompt5"), 5f, "the end");
		// The done flag is already saved before the last prompt is clicked.
		Assert.Equal(1, PlayerPrefs.GetInt("hasDoneTutorial2"));
		Click("Prompt5Ok");
		AssertBackAtStart();
		Assert.False(Exists("TutorialPrompt"));
		Launch(false);
		Assert.True(TutorialManager.hasDoneTutorial);
		Assert.False(Exists("TutorialPrompt"));
	}

	[Fact]
	public void QuitLeavesTheTutorialUndoneAndSkipMarksItDone()
	{
		StartTutorial();
		Click("QuitButton");
		AssertBackAtStart();
		// Quitting writes no flag, so the start screen still offers the tutorial.
		Assert.False(PlayerPrefs.HasKey("hasDoneTutorial2"));
		Assert.True(Exists("TutorialPrompt"));

		Launch();
		Click("TutorialNo");
		Assert.Equal(Scenes.First, Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("hasDoneTutorial2"));
		Assert.True(TutorialManager.hasDoneTutorial);
		Assert.False(Exists("TutorialPrompt"));
	}

	[Fact]
	public void PathIsRecomputedOnlyAfterAMoveOfMoreThanOneUnit()
	{
		StartTutorial();
		LineRenderer path = Find("Path").GetComponent<LineRenderer>();
		Vector3 start = Me.transform.position, first = path.GetPosition(0);
		Func<float> moved = () => (Me.transform.position - start).magnitude;
		// Single taps of S move the player a short way at a time, so it can stop between 0.75 and
		// 1 unit, where the path must still keep its first point.
		while (moved() < 0.75f)
			Tap(KeyCode.S);
		Assert.InRange(moved(), 0.75f, 1f);
		Assert.Equal(first, path.GetPosition(0));
		while (moved() <= 1f)
			Tap(KeyCode.S);
		Assert.NotEqual(first, path.GetPosition(0));
		Assert.True((path.GetPosition(0) - Vector3.up - Me.transform.position).magnitude < 0.5f);
	}

	[Fact]
	public void InTheTutorialThePlayerTakesATenthOfTheDamageAndCannotDieWhileTheBotDoesNotRegenerate()
	{
		StartTutorial();
		Me.photonView.RPC("HitCheck", PhotonTargets.All, 0.5f, Vector3.zero, 0, 0d, 0d, -1);
		// A 0.5 hit costs a tenth of it: 1 - 0.05 = 0.95.
		Assert.Equal(0.95f, Me.health, 3);
		// A hit of 20 would cost 2 even after the cut, yet the player stays alive at full health.
		Me.photonView.RPC("HitCheck", PhotonTargets.All, 20f, Vector3.zero, 0, 0d, 0d, -1);
		Assert.True(Me.isAlive);
		Assert.Equal(1f, Me.health);

		AIPlayer bot = (AIPlayer)AIPlayer.Create();
		Until(() => bot.isAlive, 5f, "bot");
		bot.photonView.RPC("HitCheck", PhotonTargets.All, 0.5f, Vector3.zero, 0, 0d, 0d, -1);
		// After 8 s the bot is still at 0.5, so it does not regenerate, and a second 0.5 hit kills
		// it.
		Host.RunSeconds(8f);
		Assert.Equal(0.5f, bot.health, 3);
		bot.photonView.RPC("HitCheck", PhotonTargets.All, 0.5f, Vector3.zero, 0, 0d, 0d, -1);
		Assert.False(bot.isAlive);
	}
}
