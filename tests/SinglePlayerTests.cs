/*
 * Plays single-player matches against the bots from start to finish through TestHost. Each test
 * launches fresh, relaunches with the tutorial flag and hero saved, and clicks into the first
 * level. It then feeds touches, keys, button taps and hit RPCs, and checks health, hearts, scores,
 * coins and effects. The static properties look up the player, a bot, the match and the local
 * score again on every read, so they follow respawns and replays. All waits count game seconds
 * through Host, so the asserted times are tied to the game's own timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Effect = FireEffect.LastingEffectType;
using Object = UnityEngine.Object;
using static TestHost;

/// <summary>
/// A single-player match against the bots, entered from the first scene
/// through the single-player level select, and the rules it rests on.
/// </summary>
public class SinglePlayerTests : IDisposable
{
	static NetworkedPlayer Me { get { return NetworkedPlayer.myPlayer; } }
	/// <summary>
	/// Returns whichever AIPlayer is found first; once a second bot exists, a test that needs one
	/// particular bot keeps its own reference.
	/// </summary>
	static AIPlayer Bot { get { return Object.FindObjectOfType<AIPlayer>(); } }
	static MatchManager Match { get { return MatchManager.Instance(); } }
	static ScoreboardEntry Score { get { return Match.ScoresList().Find(e => e.player == PhotonNetwork.player); } }
	/// <summary>
	/// Reads the saved coin total straight from PlayerPrefs, so it sees a collect as soon as the
	/// handler has stored it.
	/// </summary>
	static int Coins { get { return PlayerPrefs.GetInt("NumCoins"); } }

	/// <summary>
	/// xUnit calls this after every test. The held drag is ended before exceptions are checked, so
	/// the sticks are at rest for the next launch.
	/// </summary>
	public void Dispose()
	{
		TestHost.LiftFingers();
		TestHost.AssertNoExceptions();
	}

	/// <summary>
	/// Launches the game, opens the single-player level select and clicks the first level; the bots
	/// only act for a player who has done the tutorial.
	/// </summary>
	static void Play(string hero = null, bool botsAct = false)
	{
		TestHost.Launch();
		// Written between a fresh launch, which deletes the settings file, and a relaunch that
		// keeps it, so the game starts up reading these values.
		PlayerPrefs.SetInt("hasDoneTutorial2", botsAct ? 1 : 0);
		if (hero != null)
		{
			PlayerPrefs.SetString("selectedBody", hero);
		}
		TestHost.Launch(false);
		TestHost.Click("SinglePlayerButton");
		TestHost.Click("SPLevel1");
		// A wait that runs out fails the test here rather than on a later null player or bot.
		Assert.True(Until(() => Me != null && Me.isAlive && Bot != null && Bot.isAlive, 5f));
	}

	/// <summary>
	/// A shot arriving as a tracer delivers it: the hit check on the target's owner.
	/// </summary>
	static void Hit(NetworkedPlayer target, NetworkedPlayer shooter, float damage, Effect effect = Effect.NONE)
	{
		// Sends HitCheck to the owner of the target's view, with the shooter's view ID, the
		// current network time and the effect as an int.
		target.photonView.RPC("HitCheck", target.photonView.owner, damage, target.transform.position, shooter.photonView.viewID, 0d, PhotonNetwork.time, (int)effect);
	}

	static void Kill(NetworkedPlayer target, NetworkedPlayer shooter)
	{
		// The target may still be waiting to respawn. Health starts at 1, so the damage of 1 kills
		// in one hit.
		Assert.True(Until(() => target.isAlive, 3f));
		Hit(target, shooter, 1f);
		// One frame lets the death and score updates land before callers read them.
		Host.Frame();
	}

	static int Hearts()
	{
		int n = 0;
		// Counts only the active hearts; a fresh match shows 5 and each death hides one.
		foreach (Transform heart in TestHost.Find("Hearts").transform)
		{
			n += heart.gameObject.activeSelf ? 1 : 0;
		}
		return n;
	}

	static string Text(string name)
	{
		return TestHost.Find(name).GetComponent<UnityEngine.UI.Text>().text;
	}

	static void Touch(int finger, TouchPhase phase, float x, float y)
	{
		// Fractions of the screen, so 0.25 is a quarter of the width at any resolution. Each call
		// replaces all touches with this one and runs a frame.
		Input.SetTouches(new Touch { fingerId = finger, phase = phase, position = new Vector2(x * Screen.width, y * Screen.height) });
		Host.Frame();
	}

	/// <summary>
	/// Drags a finger from one screen point (fractions of the screen) to another and holds it.
	/// </summary>
	static void Drag(float x, float y, float toX, float toY)
	{
		Touch(0, TouchPhase.Began, x, y);
		// The finger stays down; callers end it with an Ended touch, or Dispose lifts it.
		Touch(0, TouchPhase.Moved, toX, toY);
	}

	/// <summary>
	/// A drag on the right half toward the bot: aims at it and fires.
	/// </summary>
	static void AimAtBot()
	{
		// World x maps to screen x and world z to screen y, scaled to 0.2 of the screen. A bot
		// straight along +x gives a drag from (0.75, 0.5) to (0.95, 0.5).
		Vector3 aim = (Bot.transform.position - Me.transform.position).normalized * 0.2f;
		Drag(0.75f, 0.5f, 0.75f + aim.x, 0.5f + aim.z);
	}

	/// <summary>
	/// Returns the straight-line distance from start to rest, measured after half a second with the
	/// key released.
	/// </summary>
	static float Walk(KeyCode key, float seconds)
	{
		Vector3 from = Me.transform.position;
		Input.SetKey(key, true);
		Host.RunSeconds(seconds);
		Input.SetKey(key, false);
		Host.RunSeconds(0.5f);
		return (Me.transform.position - from).magnitude;
	}

	static void Loses5Hearts()
	{
		for (int death = 1; death <= 5; death++)
		{
			Kill(Me, Bot);
			Assert.Equal(5 - death, Hearts());
			Assert.Equal(death, Score.deaths);
			// Only the fifth death ends play; the four before it leave the match in Play.
			Assert.Equal(death < 5 ? MatchManager.MatchState.Play : MatchManager.MatchState.EndPlay, Match.matchState);
		}
		// EndPlay lasts between 4.9 and 5.1 game seconds. Then PostPlay shows the match-over menu
		// and hides the gameplay UI.
		Host.RunSeconds(4.9f);
		Assert.Equal(MatchManager.MatchState.EndPlay, Match.matchState);
		Host.RunSeconds(0.2f);
		Assert.Equal(MatchManager.MatchState.PostPlay, Match.matchState);
		Assert.Equal(MenuType.SP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
		Assert.False(TestHost.Find("GameplayUI").activeSelf);
	}

	[Fact]
	public void SinglePlayerMatchPlaysToItsEndAndAgain()
	{
		Play();
		Assert.Equal("level_city", Application.loadedLevelName);
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
		Assert.Equal(MatchManager.MatchState.Play, Match.matchState);
		Assert.True(TestHost.Find("GameplayUI").activeInHierarchy);
		Assert.Equal("Kill the enemy AI!", TestHost.Find("ObjectiveMessage").GetComponentInChildren<UnityEngine.UI.Text>().text);
		Assert.Equal(5, Hearts());
		// The player must stand within 0.01 of some spawn point.
		Assert.Contains(Object.FindObjectsOfType<SpawnPoint>(), s => (s.transform.position - Me.transform.position).magnitude < 0.01f);

		Kill(Bot, Me);
		Assert.Equal(1, Score.aiKills);
		Loses5Hearts();
		// A kill that reaches the master after the match counts for nothing.
		int aiKills = Score.aiKills;
		Match.photonView.RPC("ReportKill", PhotonTargets.MasterClient, PhotonNetwork.player, PhotonNetwork.player, 0);
		Assert.Equal(aiKills, Score.aiKills);
		// One kill with the match bonus pays 11; two kills below pay 12. So each kill is one coin
		// on top of a bonus of 10.
		Assert.Equal("Kills:\t1\nMatch Bonus", Text("SPstatsText"));
		Assert.Equal("11", Text("SPtotalCoinsText"));
		Assert.False(TestHost.Find("SPRewardVideo").activeSelf);
		int before = Coins;
		TestHost.Click("SPCollect");
		Assert.Equal(before + 11, Coins);
		Host.RunSeconds(0.5f);
		// The player's coin label catches up within half a second of collecting.
		Assert.Equal("" + Coins, Text("SPplayerCoinsText"));

		TestHost.Click("SPPlayAgain");
		Assert.Equal(MatchManager.MatchState.Play, Match.matchState);
		Assert.Equal(5, Hearts());
		// Deaths restart at 0 for the new round once the player is alive again.
		Assert.True(Until(() => Me.isAlive, 3f));
		Assert.Equal(0, Score.deaths);
		Kill(Bot, Me);
		Kill(Bot, Me);
		Loses5Hearts();
		Assert.Equal("12", Text("SPtotalCoinsText"));
		// The doubling button waits in the reward-video panel, hidden while no video can be shown.
		before = Coins;
		TestHost.Find("SPDoubleCoins").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		// Doubling pays twice the total, 2 × 12 = 24, on top of the earlier coins.
		Assert.Equal(before + 24, Coins);
	}

	[Fact]
	public void BotsSpawnMoveAndShootAndTheirShotsDamage()
	{
		Play(null, true);
		Vector3 from = Bot.transform.position;
		FireEffect fire = Bot.GetComponentInChildren<FireEffect>();
		bool fired = false;
		// The |= remembers that the bot's fire effect played at any polled frame. So it need not
		// still be playing when the player's health first drops.
		Assert.True(Until(() => (fired |= fire.IsPlaying()) && Me.health < 1f, 20f));
		// The bot must have moved more than one unit from its starting spot.
		Assert.True((Bot.transform.position - from).magnitude > 1f);
		Assert.True(Me.health < 1f);
	}

	[Fact]
	public void KillingBotsCountsAiKillsTheSixthAddsABotAndASpawnTelefrags()
	{
		Play();
		for (int kill = 1; kill <= 6; kill++)
		{
			// Until the sixth kill there is exactly one bot; each hit kills it at once and leaves
			// one more PlayerGibs.
			Assert.Single(Object.FindObjectsOfType<AIPlayer>());
			Assert.True(Until(() => Bot.isAlive, 3f));
			int gibs = Object.FindObjectsOfType<PlayerGibs>().Length;
			Hit(Bot, Me, 1f);
			Assert.False(Bot.isAlive);
			Assert.Equal(gibs + 1, Object.FindObjectsOfType<PlayerGibs>().Length);
			Host.Frame();
			Assert.Equal(kill, Score.aiKills);
			Assert.Equal(0, Score.playerKills);
			// The second text of the first KillReport found names the victim as AI.
			Assert.Equal("AI", TestHost.Find("KillReports").GetComponentInChildren<KillReport>().GetComponentsInChildren<UnityEngine.UI.Text>()[1].text);
		}
		// The sixth kill adds a second bot.
		Assert.Equal(2, Object.FindObjectsOfType<AIPlayer>().Length);

		// The bots stand still: the player only dies when a bot respawns on the player's spot.
		AIPlayer bot = Bot;
		// Kills the remembered bot whenever both are alive, for up to 60 game seconds, until the
		// player dies.
		Assert.True(Until(() =>
		{
			if (bot.isAlive && Me.isAlive)
			{
				Hit(bot, Me, 1f);
			}
			return !Me.isAlive;
		}, 60f));
		// That death costs no heart and counts no death.
		Assert.Equal(5, Hearts());
		Assert.Equal(0, Score.deaths);
	}

	[Fact]
	public void SpawnAndKillCapturesAreSavedAtTheEndAndShared()
	{
		Play();
		Host.RunSeconds(1.1f);
		// A capture exists after 1.1 seconds. It only becomes a good one after a kill and 0.6
		// seconds more.
		Assert.True(CaptureManager.HasCapture());
		Assert.False(CaptureManager.HasGoodCapture());
		Kill(Bot, Me);
		Host.RunSeconds(0.6f);
		Assert.True(CaptureManager.HasGoodCapture());

		TestHost.Click("EndGameButton");
		// Ending by button goes to LocalPostPlay with no match bonus, so one kill pays 1 coin.
		Assert.Equal(MatchManager.MatchState.LocalPostPlay, Match.matchState);
		Assert.Equal(MenuType.SP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
		Assert.Equal("Kills:\t1", Text("SPstatsText"));
		Assert.Equal("1", Text("SPtotalCoinsText"));
		int before = Coins;
		TestHost.Click("SPCollect");
		Assert.Equal(before + 1, Coins);
		TestHost.Click("SPShareButton");
		// The share is read back from the host log: the system sheet, with an image.
		Assert.Contains(Host.Log, l => l.StartsWith("Share (system sheet)") && l.EndsWith("with image"));
		Assert.True(ShareButton.isSharing);
		Host.RunSeconds(5f);
		Assert.False(ShareButton.isSharing);
		TestHost.Click("SPPlayAgain");
		Assert.True(Until(() => Match.matchState == MatchManager.MatchState.Play && Me.isAlive, 5f));
	}

	[Fact]
	public void TouchesAndKeysMoveAimFireAndSpecial()
	{
		Play("americaneagle");
		Vector3 from = Me.transform.position;
		// A drag up the left half walks along +z, drifting less than 0.1 in x.
		Drag(0.25f, 0.5f, 0.25f, 0.7f);
		Host.RunSeconds(1f);
		Assert.True(Me.transform.position.z - from.z > 1f);
		Assert.True(Mathf.Abs(Me.transform.position.x - from.x) < 0.1f);
		// After the finger lifts and half a second passes, the player moves less than 0.01.
		Touch(0, TouchPhase.Ended, 0.25f, 0.7f);
		Host.RunSeconds(0.5f);
		from = Me.transform.position;
		Host.RunSeconds(0.5f);
		Assert.True((Me.transform.position - from).magnitude < 0.01f);

		FireEffect fire = Me.GetComponentInChildren<FireEffect>();
		// A drag to the right on the right half turns the body within 5 degrees of +x and spawns
		// tracers. Lifting stops the fire effect in the same frame.
		Drag(0.75f, 0.5f, 0.95f, 0.5f);
		Host.RunSeconds(0.5f);
		Assert.True(fire.IsPlaying());
		Assert.True(Vector3.Angle(Me.GetBody().bodyPivot.forward, Vector3.right) < 5f);
		Assert.NotEmpty(Object.FindObjectsOfType<BulletTracer>());
		Touch(0, TouchPhase.Ended, 0.95f, 0.5f);
		Assert.False(fire.IsPlaying());

		foreach (KeyValuePair<KeyCode, Vector3> key in new Dictionary<KeyCode, Vector3> { { KeyCode.W, Vector3.forward }, { KeyCode.S, Vector3.back }, { KeyCode.A, Vector3.left }, { KeyCode.D, Vector3.right } })
		{
			from = Me.transform.position;
			Walk(key.Key, 0.5f);
			// Each key must move the player more than half a unit along its direction.
			Assert.True(Vector3.Dot(Me.transform.position - from, key.Value) > 0.5f);
		}
		// Back below the cover wall's line, so the wall never stands between the player and the bot.
		Walk(KeyCode.S, 1.5f);
		Animator anim = Me.GetBody().GetComponent<Animator>();
		Input.SetKey(KeyCode.X, true);
		Host.Frame();
		Input.SetKey(KeyCode.X, false);
		// Pressing X for one frame sets specialActive at once.
		Assert.True(anim.GetBool("specialActive"));
		AimAtBot();
		Assert.True(Until(() => Bot.health < 1f, 2f));
		Touch(0, TouchPhase.Ended, 0.5f, 0.5f);
		Assert.True(Until(() => !anim.GetBool("specialActive"), 3f));
		// The key waits for the special's cooldown as the button does.
		Input.SetKey(KeyCode.X, true);
		Host.Frame();
		Input.SetKey(KeyCode.X, false);
		Assert.False(anim.GetBool("specialActive"));
		Input.SetKey(KeyCode.Z, true);
		Host.Frame();
		Input.SetKey(KeyCode.Z, false);
		Assert.Equal(1, Score.playerKills);
	}

	static GameObject Part(Component owner, string name)
	{
		// Includes inactive children, so hidden effects are found. A name that no child has ends
		// in a NullReferenceException.
		return Array.Find(owner.GetComponentsInChildren<Transform>(true), t => t.name == name).gameObject;
	}

	static bool Playing(Component owner, string effect)
	{
		return Part(owner, effect).GetComponent<ParticleSystem>().isPlaying;
	}

	[Fact]
	public void TheShieldBlocksHitsAndTheFreezeSlowsAndShows()
	{
		Play("limelight");
		// A baseline for one second of walking, against which the freeze's slowdown and recovery
		// are judged.
		float normal = Walk(KeyCode.W, 1f);
		TestHost.Click("SpecialButton");
		Assert.Equal(0f, TestHost.Find("Radial").GetComponent<UnityEngine.UI.Image>().fillAmount);
		Assert.True(Playing(Me, "LimelightEffect"));
		Assert.True(Part(Me, "SpreadIndicator").GetComponentInChildren<Renderer>().enabled);
		// The shield absorbs a half hit at once but not after 3.1 seconds, when the same hit
		// leaves 0.5.
		Hit(Me, Bot, 0.5f);
		Assert.Equal(1f, Me.health);
		Host.RunSeconds(3.1f);
		Hit(Me, Bot, 0.5f);
		Assert.Equal(0.5f, Me.health, 3);

		// A zero-damage ICECUBE hit slows walking below 75% of the baseline and turns the body
		// cyan. Six seconds later the effect has stopped and speed is back above 90%.
		Hit(Me, Bot, 0f, Effect.ICECUBE);
		Assert.True(Walk(KeyCode.S, 1f) < normal * 0.75f);
		Assert.True(Playing(Me, "IceCubeEffect"));
		Assert.Equal(Color.cyan, Me.GetBody().GetComponentInChildren<MeshRenderer>().material.color);
		Host.RunSeconds(6f);
		Assert.False(Playing(Me, "IceCubeEffect"));
		Assert.True(Walk(KeyCode.W, 1f) > normal * 0.9f);
	}

	/// <summary>Walks up to the standing bot in its corner from the middle, clear of the cover wall, and stops.</summary>
	static void WalkUpToBot()
	{
		// A point on the line from the bot toward the origin, 2.5 units short of the bot. A bot 10
		// units out gives a point 7.5 out.
		Vector3 to = Bot.transform.position * (1f - 2.5f / Bot.transform.position.magnitude);
		TutorialTests.Until(() =>
		{
			TutorialTests.Steer(to);
			return (Me.transform.position - to).magnitude < 0.5f;
		}, 15f, "walk up to the bot");
		// Steering at the player's own position stops the walk before the half-second settle.
		TutorialTests.Steer(Me.transform.position);
		Host.RunSeconds(0.5f);
	}

	[Fact]
	public void HeroSpecialsStingCandyAndCloudTheBotAndTheCaptainsShieldBlocks()
	{
		// Bee Man's cobwebs home in one after another: each hit starts the sting's time again.
		Play("beeman");
		WalkUpToBot();
		AIPlayer bot = Bot;
		List<float> hits = new List<float>();
		float health = bot.health, struck = 0f;
		TestHost.Click("SpecialButton");
		// A drop of more than 0.05 in one frame counts as a cobweb hit and adds to struck. The
		// wait ends after a hit once the bee effect has stopped.
		Assert.True(Until(() =>
		{
			if (health - bot.health > 0.05f)
			{
				hits.Add(Time.time);
				struck += health - bot.health;
			}
			health = bot.health;
			return hits.Count > 0 && !Playing(bot, "BeeEffect");
		}, 12f));
		// The sting ends lastingDuration_beeman after the last hit, within 0.1. It ends over 0.15
		// later than that measured from the first hit, so later hits restarted it.
		Assert.InRange(Time.time - hits[hits.Count - 1], NetworkedPlayer.lastingDuration_beeman - 0.1f, NetworkedPlayer.lastingDuration_beeman + 0.1f);
		Assert.True(Time.time - hits[0] > NetworkedPlayer.lastingDuration_beeman + 0.15f);
		// Health lost is the summed hits plus dps_beeman times the seconds since the first hit,
		// within 0.01.
		Assert.Equal(1f - struck - NetworkedPlayer.dps_beeman * (Time.time - hits[0]), bot.health, 0.01);
		Host.RunSeconds(1f);
		Assert.Equal(health, bot.health);

		// Candy Man's wave lands half a second late and plays the candy effect on the bot.
		Play("candyman");
		WalkUpToBot();
		TestHost.Click("SpecialButton");
		// Nothing lands in 0.4 seconds; within the next 0.2 seconds the wave takes 0.3.
		Host.RunSeconds(0.4f);
		Assert.Equal(1f, Bot.health);
		Assert.True(Until(() => Bot.health < 1f, 0.2f));
		Assert.Equal(0.7f, Bot.health, 3);
		Assert.True(Playing(Bot, "CandyManEffect"));

		// Cloudburst's wave shows the cloud over the bot until its time is up.
		Play("cloudburst");
		WalkUpToBot();
		TestHost.Click("SpecialButton");
		// Cloudburst's 0.2 lands in the tap's own frame, and the cloud hides within 2.1 seconds.
		Assert.Equal(0.8f, Bot.health, 3);
		Assert.True(Part(Bot, "CloudBurstEffect").activeSelf);
		Host.RunSeconds(2.1f);
		Assert.False(Part(Bot, "CloudBurstEffect").activeSelf);

		// Captain's star shield turns hits away while it lasts.
		Play("captain");
		TestHost.Click("SpecialButton");
		Assert.True(Playing(Me, "CaptainEffect"));
		Hit(Me, Bot, 0.5f);
		Assert.Equal(1f, Me.health);
	}

	[Fact]
	public void AreaSpecialsHitBotsAndTheDrainHeals()
	{
		foreach (string hero in new[] { "icecube", "superdad" })
		{
			Play(hero, true);
			// With bots acting, waits up to 20 seconds for the bot to come within 5 units, then
			// requires a loss of over 0.05 within 2 seconds.
			Assert.True(Until(() => (Bot.transform.position - Me.transform.position).magnitude < 5f, 20f));
			float health = Bot.health;
			TestHost.Click("SpecialButton");
			Assert.True(Until(() => Bot.health < health - 0.05f, 2f));
			if (hero == "icecube")
			{
				Assert.Equal(health - 0.3f, Bot.health, 3);
				Assert.True(Playing(Bot, "IceCubeEffect"));
			}
		}

		Play("hoopla");
		// The aimed shot first checks that firing works. The half hit then gives the drain
		// something to heal above 0.55.
		AimAtBot();
		Assert.True(Until(() => Bot.health < 1f, 3f));
		Hit(Me, Bot, 0.5f);
		TestHost.Click("SpecialButton");
		Assert.True(Playing(Me, "FabFemmeEffect"));
		Assert.True(Until(() => Me.health > 0.55f, 3f));
	}

	[Fact]
	public void HealthRegeneratesAfterTheWait()
	{
		Play();
		Hit(Me, Bot, 0.6f);
		// Regeneration waits about 4 seconds: 0.4 at 3.9 seconds, then 0.55 at 4.1 and 0.7 after
		// 2.5 seconds more.
		Host.RunSeconds(3.9f);
		Assert.Equal(0.4f, Me.health, 3);
		Host.RunSeconds(0.2f);
		Assert.Equal(0.55f, Me.health, 3);
		// The health bar's x scale is three times health: 3 × 0.55 = 1.65.
		Assert.Equal(3f * Me.health, Part(Me, "Health").transform.localScale.x, 3);
		Host.RunSeconds(2.5f);
		Assert.Equal(0.7f, Me.health, 3);
		Assert.True(Until(() => Me.health == 1f, 10f));
	}

	[Fact]
	public void ACoinPickupAddsACoinAndANewOneSpawns()
	{
		Play();
		Pickup coin = Object.FindObjectOfType<Pickup>();
		int before = Coins;
		KeyCode[] keys = { KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S };
		Assert.True(Until(() =>
		{
			// Presses a key only when the coin lies more than 0.2 units that way: D +x, A -x, W
			// +z, S -z. Once the coin is destroyed it tests false and every key is released.
			Vector3 to = coin ? coin.transform.position - Me.transform.position : Vector3.zero;
			float[] need = { to.x, -to.x, to.z, -to.z };
			for (int i = 0; i < keys.Length; i++)
			{
				Input.SetKey(keys[i], need[i] > 0.2f);
			}
			return Coins > before;
		}, 10f));
		Assert.Equal(before + 1, Coins);
		Assert.Equal(Coins.ToString(), Text("Coins"));
		// A new coin appears within a second, the picked one is destroyed, and only one pickup
		// exists.
		Assert.True(Until(() => Object.FindObjectOfType<Pickup>() != null, 1f));
		Assert.False(coin);
		Assert.Single(Object.FindObjectsOfType<Pickup>());
	}
}
