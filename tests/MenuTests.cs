/*
 * Drives the menus, settings and stats from the first scene by launching, clicking named objects,
 * typing into fields and scrolling, then reads PlayerPrefs, Host.Log lines and which objects are
 * active. AssertOpen compares the menu manager's current type with which menu objects are shown,
 * and Unlocked counts owned heroes. EndSinglePlayerMatch opens the single-player match-over menu
 * and fills it with one scoreboard row for the local player. Launch(false) is used as a relaunch:
 * its assertions expect values written before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;

/// <summary>
/// The menus, settings and stats, tried as a new user would from the first scene: launches, taps on the scene's
/// own buttons, typed names, scrolls.
/// </summary>
public class MenuTests : IDisposable
{
	public void Dispose()
	{
		AssertNoExceptions();
	}

	private static string Text(string name)
	{
		return Find(name).GetComponent<Text>().text;
	}

	/// <summary>
	/// Besides the current type, each menu's object must be active exactly when its type is the
	/// expected one, so a second open menu fails the check.
	/// </summary>
	private static void AssertOpen(MenuType type)
	{
		Assert.Equal(type, MenusManager.Instance().GetCurMenuType());
		foreach (Menu m in MenusManager.Instance().menus)
			Assert.Equal(m.menuType == type, m.menuObj.activeSelf);
	}

	/// <summary>
	/// Counts hero ids that BodyPart.IsUnlocked accepts; a fresh launch gives 1, the default hero.
	/// </summary>
	private static int Unlocked()
	{
		return HeroPrefabs.Ids.Count(BodyPart.IsUnlocked);
	}

	/// <summary>
	/// A fresh launch owns only the default hero, saves a generated name of at least two words,
	/// starts at 490 coins with the tutorial not done and logs two DPS tables.
	/// </summary>
	[Fact]
	public void FirstLaunchOwnsADefaultHeroNamesThePlayerAndLogsTheDpsTable()
	{
		Launch();
		string hero = PlayerPrefs.GetString("defaultBodyId");
		Assert.Contains(hero, HeroPrefabs.Ids);
		Assert.True(BodyPart.IsUnlocked(hero));
		Assert.Equal(1, Unlocked());
		Assert.Matches(@"^\S.* \S+$", PlayerPrefs.GetString("playerName"));
		Assert.Equal(490, PlayerPrefs.GetInt("NumCoins"));
		Assert.False(TutorialManager.hasDoneTutorial);
		int standard = Host.Log.IndexOf("Standard DPS values:"), special = Host.Log.IndexOf("Special DPS values:");
		Assert.Equal(HeroPrefabs.Ids.Length + 1, special - standard);
		Assert.StartsWith("\tameric...", Host.Log[standard + 1]);
		Assert.EndsWith("N/A", Host.Log[special + 2]);
	}

	[Fact]
	public void RelaunchKeepsHeroNameAndTutorialAndResetsANegativeBalance()
	{
		Launch();
		string hero = GameController.defaultBodyId, name = PlayerPrefs.GetString("playerName");
		// A negative balance and the tutorial key are written before relaunching; afterwards coins
		// are reset to 1000, not the fresh 490, while hero, name and tutorial state remain.
		PlayerPrefs.SetInt("NumCoins", -20);
		PlayerPrefs.SetInt("hasDoneTutorial2", 1);
		Launch(false);
		Assert.Equal(1000, PlayerPrefs.GetInt("NumCoins"));
		Assert.Equal(hero, GameController.defaultBodyId);
		Assert.Equal(name, PlayerPrefs.GetString("playerName"));
		Assert.True(TutorialManager.hasDoneTutorial);
	}

	/// <summary>
	/// The menu character shows up only after a delay under 1.2 s; the sound button mutes, swaps to
	/// its off twin, keeps the muted state over a relaunch and saves 1 under "sound" when turned
	/// back on.
	/// </summary>
	[Fact]
	public void StartMenuOpensAtLaunchAndSoundStateIsKeptAcrossRelaunch()
	{
		Launch();
		AssertOpen(MenuType.START);
		Assert.False(Find("MenuChar").activeSelf);
		Host.RunSeconds(1.2f);
		Assert.True(Find("MenuChar").activeSelf);
		Assert.True(Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(1f, AudioListener.volume);
		Click("SoundOnButton");
		Assert.Equal(0f, AudioListener.volume);
		Assert.False(Find("SoundOnButton").activeSelf);
		Launch(false);
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(Find("SoundOffButton").activeSelf);
		Click("SoundOffButton");
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(1, PlayerPrefs.GetInt("sound"));
	}

	/// <summary>
	/// A served "0.2" shows the update message and "0.1" does not; null serves nothing, so the
	/// request fails.
	/// </summary>
	[Theory]
	[InlineData("0.2", true)]
	[InlineData("0.1", false)]
	[InlineData(null, false)]
	public void UpdateMessageOnlyForANewerVersion(string served, bool shown)
	{
		// C# using accepts a null resource and then skips Dispose, so the no-server case needs no
		// branch.
		using (WebServer web = served == null ? null : new WebServer("/bbhaw/version_and.txt", served))
		{
			Launch();
			GameObject message = Find("VersionMessage");
			// Served, or for the unreachable server the request error in the log.
			Assert.True(RunUntil(() => web != null ? web.Served > 0 : Host.Log.Exists(l => l.Contains(":" + WebPort)), 10f));
			// Its result is not asserted: where the message stays hidden this wait runs the full
			// second before the check.
			RunUntil(() => message.activeSelf, 1f);
			Assert.Equal(shown, message.activeSelf);
		}
	}

	/// <summary>
	/// Each menu opened hides the others and lastMenu holds the one left; the menu character shows
	/// with the start and hero menus but not on multiplayer level select.
	/// </summary>
	[Fact]
	public void OpeningAMenuClosesTheOthersAndRecordsTheLastOne()
	{
		Launch();
		Click("HeroesButton");
		AssertOpen(MenuType.CHARACTER);
		Assert.Equal(MenuType.START, MenusManager.lastMenu);
		Assert.True(Find("MenuChar").activeSelf);
		Click("CharacterBack");
		AssertOpen(MenuType.START);
		Assert.Equal(MenuType.CHARACTER, MenusManager.lastMenu);
		Assert.True(Find("MenuChar").activeSelf);
		Click("MultiplayerButton");
		Click("FindGameButton");
		AssertOpen(MenuType.MP_JOIN);
		Click("JoinBack");
		// JoinBack goes one step back to level select, not to the start menu.
		AssertOpen(MenuType.MP_LEVEL_SELECT);
		Assert.Equal(MenuType.MP_JOIN, MenusManager.lastMenu);
		Assert.False(Find("MenuChar").activeSelf);
	}

	/// <summary>
	/// Continue from the single-player match-over menu returns to the start menu on the scene named
	/// Empty.
	/// </summary>
	[Fact]
	public void ContinueAfterAMatchLeavesItForTheStartMenu()
	{
		Launch();
		EndSinglePlayerMatch(0, false);
		Click("SPContinueButton");
		AssertOpen(MenuType.START);
		Assert.Equal("Empty", Application.loadedLevelName);
		Assert.True(Find("MenuStartPanel").activeInHierarchy);
	}

	/// <summary>
	/// The hero carousel builds one entry per hero, greys locked ones, names the hero scrolled to,
	/// equips an owned one and offers no equip for a locked one.
	/// </summary>
	[Fact]
	public void CarouselFocusesByScrollEquipsOwnedHeroesAndLeavesLockedOnesToTheStore()
	{
		Launch();
		string owned = HeroPrefabs.Ids.First(id => id != GameController.defaultBodyId);
		// Ownership is a PlayerPrefs int under the hero id; the two frames let the opened menu
		// build its entries.
		PlayerPrefs.SetInt(owned, 1);
		Click("HeroesButton");
		Host.Frames(2);
		CarouselEntry[] entries = UnityEngine.Object.FindObjectsOfType<CarouselEntry>();
		Assert.Equal(HeroPrefabs.Ids.Length, entries.Length);
		foreach (CarouselEntry e in entries)
			Assert.Equal(e.part.IsUnlocked() ? Color.white : new Color(0.4f, 0.4f, 0.4f), e.part.GetComponentInChildren<MeshRenderer>().material.color);
		Assert.Equal(Name(GameController.defaultBodyId), Text("HeroName"));
		ScrollTo(owned);
		Assert.Equal(Name(owned), Text("HeroName"));
		Assert.Equal("EQUIP", Text("EquipText"));
		Click("EquipButton");
		Assert.Equal(owned, Body.SelectedBodyId());
		Assert.Equal(owned, Find("MenuChar").GetComponentInChildren<Body>().Id());

		string locked = HeroPrefabs.Ids.First(id => !BodyPart.IsUnlocked(id));
		ScrollTo(locked);
		Assert.Equal(Name(locked), Text("HeroName"));
		Assert.True(Find("NetworkProblem").activeSelf);
		Assert.False(Find("EquipButton").activeSelf);
		// Invokes the hidden button's listeners directly; the locked hero stays locked and the
		// equipped one unchanged.
		Find("EquipButton").GetComponent<Button>().onClick.Invoke();
		Assert.False(BodyPart.IsUnlocked(locked));
		Assert.Equal(owned, Body.SelectedBodyId());
	}

	private static string Name(string id)
	{
		return Resources.Load<GameObject>("Prefabs/Heroes/" + id).GetComponent<Body>().characterName;
	}

	private static void ScrollTo(string id)
	{
		// Normalized position is index / (count - 1): with 5 heroes index 2 gives 0.5, the first 0
		// and the last 1. The frame lets the carousel refocus.
		Find("CarouselScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition = Array.IndexOf(HeroPrefabs.Ids, id) / (HeroPrefabs.Ids.Length - 1f);
		Host.Frame();
	}

	/// <summary>
	/// Three kills in a full match collect 13 coins (490 to 503); the prize takes 500, leaving 3,
	/// opens the loot menu and unlocks one hero other than the default.
	/// </summary>
	[Fact]
	public void PrizeButtonSpends500CoinsOnARandomLockedHero()
	{
		Launch();
		EndSinglePlayerMatch(3, true);
		Click("SPCollect");
		Assert.Equal(503, PlayerPrefs.GetInt("NumCoins"));
		Click("SPPrizeButton");
		AssertOpen(MenuType.LOOT);
		Assert.Equal(3, PlayerPrefs.GetInt("NumCoins"));
		Assert.Equal(2, Unlocked());
		Body prize = Find("LootDisplay").GetComponentInChildren<Body>();
		Assert.NotEqual(GameController.defaultBodyId, prize.Id());
		Assert.True(prize.IsUnlocked());
	}

	/// <summary>
	/// 4500 coins pay nine 500-coin openings of the loot menu; each unlocks one hero, counting 2 to
	/// 10, the achievement line appears only after the tenth, and the balance ends at 0.
	/// </summary>
	[Fact]
	public void TheTenthUnlockedHeroEarnsTheFashionAchievement()
	{
		Launch();
		PlayerPrefs.SetInt("NumCoins", 9 * 500);
		for (int unlocked = 2; unlocked <= 10; unlocked++)
		{
			Assert.DoesNotContain(Host.Log, l => l.Contains("FASHION"));
			MenusManager.Instance().OpenMenu(MenuType.LOOT);
			Assert.Equal(unlocked, Unlocked());
			Click("LootContinue");
		}
		Assert.Contains(Host.Log, l => l.Contains("achievement FASHION"));
		Assert.Equal(0, PlayerPrefs.GetInt("NumCoins"));
	}

	/// <summary>
	/// Three kills outside a full match give only 3 coins (490 to 493), 10 fewer than with the full
	/// match, and 493 is under the 500 the prize needs.
	/// </summary>
	[Fact]
	public void PrizeButtonStaysHiddenBelow500Coins()
	{
		Launch();
		EndSinglePlayerMatch(3, false);
		Click("SPCollect");
		Assert.Equal(493, PlayerPrefs.GetInt("NumCoins"));
		Assert.False(Find("SPPrizeButton").activeSelf);
		Assert.Equal(1, Unlocked());
	}

	/// <summary>What the match manager does when a single-player match ends.</summary>
	private static void EndSinglePlayerMatch(int aiKills, bool fullMatch)
	{
		// The menu is opened before Populate fills it, and the frame after lets it show the
		// results.
		MenusManager.Instance().OpenMenu(MenuType.SP_MATCH_OVER);
		MenuMatchOverSP.Instance().Populate(new List<ScoreboardEntry> { new ScoreboardEntry { player = PhotonNetwork.player, aiKills = aiKills } }, true, fullMatch);
		Host.Frame();
	}

	/// <summary>
	/// A rude word is masked letter for letter, and a blank name is replaced by a generated one of
	/// at least two words; the field then shows what was saved.
	/// </summary>
	[Theory]
	[InlineData("Captain CRAP", "Captain ****")]
	[InlineData("   ", null)]
	public void PlayerNameIsFilteredOrMadeUpWhenBlank(string typed, string expected)
	{
		Launch();
		InputField field = Find("PlayerName").GetComponent<InputField>();
		field.text = typed;
		// Setting text raises only onValueChanged, so the end of editing is raised here by hand.
		field.onEndEdit.Invoke(typed);
		string saved = PlayerPrefs.GetString("playerName");
		if (expected != null)
			Assert.Equal(expected, saved);
		else
			Assert.Matches(@"^\S.* \S+$", saved);
		Assert.Equal(saved, field.text);
	}

	/// <summary>
	/// The settings panel slides 200 units right within 2 s with no sign-out button shown, and
	/// closing hides the backdrop and slides it back home.
	/// </summary>
	[Fact]
	public void SettingsSlideOutWithoutSignOutAndBack()
	{
		Launch();
		Transform panel = Find("Settings").transform;
		Vector3 home = panel.localPosition;
		Click("SettingsButton");
		Assert.False(Find("SignOutButton").activeSelf);
		Host.RunSeconds(2f);
		Assert.Equal(home + Vector3.right * 200f, panel.localPosition);
		Click("CloseSettings");
		Assert.False(Find("SettingsBG").activeSelf);
		Host.RunSeconds(2f);
		Assert.Equal(home, panel.localPosition);
	}

	/// <summary>
	/// Support opens a feedback mail with a subject naming the app, and the store button opens the
	/// app's store page, both as OpenURL log lines.
	/// </summary>
	[Fact]
	public void SupportMailAndStoreLinksOpen()
	{
		Launch();
		Click("SettingsButton");
		Click("SupportButton");
		Assert.Contains("OpenURL: mailto:support@studio.example?subject=Feedback%20on%20appName&body=", Host.Log);
		Click("StorePageButton");
		Assert.Contains(Host.Log, l => l.StartsWith("OpenURL: https://play.google.com/store/apps/details?id="));
	}

	/// <summary>
	/// Only the first pass launches fresh; the prompt shows on the third launch alone, and
	/// declining it there keeps it hidden on the fourth.
	/// </summary>
	[Fact]
	public void RateUsPromptOnTheThirdLaunchOnly()
	{
		for (int launch = 1; launch <= 4; launch++)
		{
			Launch(launch == 1);
			Assert.Equal(launch == 3, Find("RateUsPrompt").activeSelf);
			if (launch == 3)
				Click("RateNo");
		}
	}

	[Fact]
	public void StatsShowTheTotalsAfterWinsAndKills()
	{
		Launch();
		// What the match manager reports after two won matches with 5 and 2 kills.
		GameServiceManager.Instance.IncrKills(5);
		GameServiceManager.Instance.IncrWins();
		GameServiceManager.Instance.IncrKills(2);
		GameServiceManager.Instance.IncrWins();
		Click("SettingsButton");
		// Totals of the two reports: 2 wins and 5 + 2 = 7 kills.
		Assert.Equal("Matches Won: 2\nTotal Frags: 7", Text("Stats"));
	}

	/// <summary>
	/// Leaderboards ask to sign in while not connected, and the dismiss button hides that prompt.
	/// </summary>
	[Fact]
	public void LeaderboardsAskToSignInWhileNotConnected()
	{
		Launch();
		Click("LeaderboardsButton");
		Assert.True(Find("SignInPrompt").activeSelf);
		Click("SignInDismiss");
		Assert.False(Find("SignInPrompt").activeSelf);
	}
}
