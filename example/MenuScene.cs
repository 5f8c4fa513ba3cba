/*
 * Builds the menu scene: persistent managers, a canvas, one Menu per MenuType with an inactive
 * panel, and the buttons wired by persistent listeners to their handlers. The static canvas field
 * is set partway through Build, and MenuOf parents every menu under it, so the menus must be made
 * after it. Panels are filled in the order start, character, single player, join, multiplayer,
 * match over and loot, and the MenusManager gets its list last. Obj, Make, Clip and Set at the end
 * are shared with the level and prefab builders; Set writes fields by reflection up the class
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The first scene: the menus and the managers that live on through every later scene, laid out as
/// the designer would in the editor. Only the objects and references the code looks up or binds;
/// art is left blank. Buttons call their handlers through scene listeners, as the inspector wires them.
/// </summary>
public static class MenuScene
{
	/// <summary>
	/// Stays null until Build creates the canvas; MenuOf reads it for every menu.
	/// </summary>
	private static Transform canvas;

	public static void Build()
	{
		Make<GameController>("GameController", null);
		SoundManager sound = Make<SoundManager>("SoundManager", null);
		List<SoundManager.GameSoundEntry> sounds = new List<SoundManager.GameSoundEntry>();
		// Each GameSound value gets a clip named after it, 22050 samples at 44100 Hz, half a
		// second.
		foreach (GameSound s in Enum.GetValues(typeof(GameSound)))
			sounds.Add(new SoundManager.GameSoundEntry { gameSound = s, soundClip = AudioClip.Create(s.ToString(), 22050, 1, 44100, false) });
		AudioSource music = Make<AudioSource>("MenuMusic", sound.transform);
		// 44100 samples at 44100 Hz makes the menu music one second long, and it loops.
		music.clip = AudioClip.Create("MenuMusic", 44100, 1, 44100, false);
		music.loop = true;
		Set(sound, "soundDict", sounds, "audioSource2D", sound.gameObject.AddComponent<AudioSource>(), "menuMusic", music);
		NetworkManagerTorrinex network = Make<NetworkManagerTorrinex>("NetworkManager", null);
		Make<InviteManager>("InviteManager", null);
		Make<CaptureManager>("CaptureManager", null);
		Make<AudioListener>("AudioListener", null).gameObject.AddComponent<PersistentAudioListener>();
		Camera capture = Make<Camera>("KillCaptureCamera", Make<DontDestroy>("KillCaptureRig", null).transform);
		// A 256 by 256 render texture with a 24-bit depth buffer; the camera starts disabled.
		capture.targetTexture = new RenderTexture(256, 256, 24);
		capture.enabled = false;
		capture.gameObject.AddComponent<KillCaptureCamera>();
		// Each AddComponent returns the component, and .gameObject leads back to the same object,
		// so the event system, the drag threshold setter and DontDestroy all sit on one object.
		Make<EventSystem>("EventSystem", null).gameObject.AddComponent<DragThreshholdSetter>().gameObject.AddComponent<DontDestroy>();
		canvas = Make<Canvas>("Canvas", null).transform;

		Transform p;
		// MenuOf hands back the panel through p, which the lines below fill; p is reused for each
		// later menu.
		MenuStart start = MenuOf<MenuStart>("MenuStart", MenuType.START, out p);
		// The intro: a whoosh, the hero, the title sound, then the music.
		start.gameObject.AddComponent<Animation>().clip = Clip("Intro", 1.2f, false, 0.2f, "PlayWhoosh", 0.5f, "ShowStartCharacter", 0.8f, "PlayChing", 1.1f, "PlayMusic");
		// The menu character is a plain child of the start menu's object, not of its inactive
		// panel, and the character menu shares this same object.
		start.menuChar = new GameObject("MenuChar");
		start.menuChar.transform.SetParent(start.transform, false);
		start.menuChar.AddComponent<MenuChar>();
		Switch("SinglePlayerButton", p, MenuType.SP_LEVEL_SELECT);
		Switch("MultiplayerButton", p, MenuType.MP_LEVEL_SELECT);
		Switch("HeroesButton", p, MenuType.CHARACTER);
		// Both sound buttons call the same ToggleSound handler.
		start.soundOnButton = Btn("SoundOnButton", p, start, "ToggleSound").gameObject;
		start.soundOffButton = Btn("SoundOffButton", p, start, "ToggleSound").gameObject;
		// The version message starts inactive, with the update button inside it.
		GameObject version = Obj("VersionMessage", p, false);
		Click(Make<StorePageButton>("UpdateButton", version.transform), "OnClick");
		Set(start, "versionMessageObj", version);
		PlayerNameSetter names = Make<PlayerNameSetter>("PlayerName", p);
		InputField nameField = names.gameObject.AddComponent<InputField>();
		// The name is passed on when editing ends, not on every keystroke.
		nameField.onEndEdit.AddPersistentListener(names, "OnValueEntered");
		Set(names, "inputField", nameField);
		SignInBG signIn = Make<SignInBG>("SignInPrompt", p, false);
		Btn("SignInDismiss", signIn.transform, signIn, "Dismiss");
		// Set returns the button it filled, so Click can wire that same object.
		Click(Set(Make<LeaderboardsButton>("LeaderboardsButton", p), "signInPrompt", signIn.gameObject), "OnClick");
		TutBut tutorial = Make<TutBut>("TutorialPrompt", p);
		tutorial.gameObject.AddComponent<DestroyIfDoneTutorial>();
		Btn("TutorialYes", tutorial.transform, tutorial, "OnPressed", true);
		// The No button calls OnPressed(false) and also deactivates the prompt's object.
		Btn("TutorialNo", tutorial.transform, tutorial, "OnPressed", false).onClick.AddPersistentListener(tutorial.gameObject, "SetActive", false);
		SettingsMenu settings = Make<SettingsMenu>("Settings", p);
		Transform bg = Obj("SettingsBG", settings.transform, false).transform;
		Btn("SettingsButton", p, settings, "Toggle");
		Btn("CloseSettings", bg, settings, "Dismiss");
		Slider smoothing = Make<Slider>("MotionSmoothing", bg);
		// The value is set before the listener is attached, so this change is not delivered to
		// MotionSmoothing.
		smoothing.value = 0.5f;
		smoothing.onValueChanged.AddPersistentListener(smoothing.gameObject.AddComponent<MotionSmoothing>(), "OnValueChange");
		Click(Make<SendEmailToSupport>("SupportButton", bg), "SendEmail");
		Click(Make<StorePageButton>("StorePageButton", bg), "OnClick");
		StatsText stats = Make<StatsText>("Stats", bg);
		Set(stats, "text", stats.gameObject.AddComponent<Text>());
		// The sign-out button starts inactive.
		Set(settings, "settingsBG", bg.gameObject, "signOutButton", Obj("SignOutButton", bg, false));
		RateUsPrompt rate = Make<RateUsPrompt>("RateUs", start.transform);
		GameObject ratePrompt = Obj("RateUsPrompt", rate.transform, false);
		Btn("RateYes", ratePrompt.transform, rate, "PressedYes");
		Btn("RateNo", ratePrompt.transform, rate, "PressedNo");
		Set(rate, "appStoreLinkAnd", "https://store.example/app", "appStoreLinkIos", "https://store.example/app", "prompt", ratePrompt);
		// The promo button has no parent, so it sits at the scene root rather than under the
		// canvas.
		PromoButton promo = Click(Make<PromoButton>("PromoButton", null), "OnClick");
		promo.objectToTexture = Make<MeshRenderer>("PromoIcon", promo.transform).gameObject;
		promo.widgetUI = Obj("PromoWidget", promo.transform, false);
		Btn("PromoClose", promo.widgetUI.transform, promo, "OnKill");

		MenuCharacter character = MenuOf<MenuCharacter>("MenuCharacter", MenuType.CHARACTER, out p);
		character.menuChar = start.menuChar;
		ScrollRect scroll = Make<ScrollRect>("CarouselScroll", p);
		Carousel carousel = Make<Carousel>("CarouselContent", scroll.transform);
		// Every scroll change calls OnCarouselMoved on the content.
		scroll.onValueChanged.AddPersistentListener(carousel, "OnCarouselMoved");
		Button equip = Btn("EquipButton", p, carousel, "SelectCurrentEntry");
		CarouselEntry entry = Make<CarouselEntry>("EntryProto", carousel.transform, false);
		// The entry prototype is inactive; besides its own Model and Lock children it refers to
		// the equip button, its text and texts on the panel.
		Set(entry, "contentPos", Obj("Model", entry.transform).transform, "lockImage", Obj("Lock", entry.transform, false),
			"text", Make<Text>("EquipText", equip.transform), "priceButton", equip.gameObject, "networkProbText", Obj("NetworkProblem", p, false),
			"name", Make<Text>("HeroName", p), "power", Make<Text>("HeroPower", p), "iapText", Obj("IapText", p, false));
		Set(carousel, "entryProto", entry);
		Switch("CharacterBack", p, MenuType.START);

		MenuLevelSelectSP single = MenuOf<MenuLevelSelectSP>("MenuLevelSelectSP", MenuType.SP_LEVEL_SELECT, out p);
		p.gameObject.AddComponent<OfflineMode>();
		// Single-player level buttons launch directly and get no server list.
		Levels(p, "SP", null, true);
		Switch("SPBack", p, MenuType.START);

		// The join menu is left open in the scene, so its prompts register (their Awake hides them) at
		// launch; opening START closes it. Closing the menus for a match hides the prompts.
		MenuJoin join = MenuOf<MenuJoin>("MenuJoin", MenuType.MP_JOIN, out p);
		p.gameObject.SetActive(true);
		JoinFailPrompt joinFail = Make<JoinFailPrompt>("JoinFailPrompt", p);
		Set(joinFail, "text", Make<Text>("JoinFailText", joinFail.transform));
		// OK hides the prompt through SetActive(false).
		Btn("JoinFailOk", joinFail.transform, joinFail.gameObject, "SetActive", false);
		GameObject connecting = Make<ConnectingPrompt>("ConnectingPrompt", p).gameObject;
		GameObject connectivity = Make<ConnectivityPrompt>("ConnectivityPrompt", p).gameObject;
		// The reconnect button gets both the connectivity and connecting prompts.
		Click(Set(Make<PhotonConnectButton>("ReconnectButton", connectivity.transform), "connectivityPrompt", connectivity, "connectingPrompt", connecting), "OnClick");
		Btn("ConnectivityClose", connectivity.transform, connectivity, "SetActive", false);

		Set(p.gameObject.AddComponent<ServerMenu>(), "connectivityPrompt", connectivity);
		ServerList list = Make<ServerList>("ServerList", p);
		// The listing prototype is inactive, and its own OnClick is wired on it; its thumbs are
		// Thumb1 to Thumb3.
		ServerListing row = Click(Make<ServerListing>("ListingProto", list.transform, false), "OnClick");
		Set(row, "serverName", Make<Text>("ServerName", row.transform), "serverCapacity", Make<Text>("ServerCapacity", row.transform),
			"serverKills", Make<Text>("ServerKills", row.transform), "thumbs", Objs("Thumb", row.transform, 3));
		InputField filter = Make<InputField>("FilterField", p);
		// The filter runs on each value change, not only at end of edit.
		filter.onValueChanged.AddPersistentListener(list, "SetNameFilterAndFilter");
		GameObject cancel = Btn("CancelFilter", p, list, "RemoveNameFilter").gameObject;
		// The cancel-filter button starts hidden.
		cancel.SetActive(false);
		Set(list, "prototypeListing", row, "scrollRect", list.gameObject.AddComponent<ScrollRect>(), "filterIcon", Obj("FilterIcon", p),
			"cancelNameFilter", cancel, "filterField", filter);
		// Multiplayer level buttons do not launch; they get the server list, and Level1 starts
		// selected.
		Levels(p, "MP", list, false);
		Btn("QuickMatchButton", p, list, "QuickMatch");
		CreateGamePrompt create = Make<CreateGamePrompt>("CreateGamePrompt", p, false);
		Transform c = create.transform;
		Toggle isPublic = Make<Toggle>("PublicToggle", c);
		isPublic.onValueChanged.AddPersistentListener(create, "SetPublicPrivate");
		InputField gameName = Make<InputField>("GameNameField", c);
		gameName.onEndEdit.AddPersistentListener(create, "SetGameName");
		Dropdown kills = Make<Dropdown>("KillsDropdown", c);
		foreach (string k in new[] { "6", "8", "10" })
			kills.options.Add(new Dropdown.OptionData(k + " Kills"));
		Set(create, "promptText", Make<Text>("CreatePromptText", c), "publicPrivateToggle", isPublic, "privateGameMessage", Obj("PrivateGameMessage", c, false),
			"capacityDropDown", Make<Dropdown>("CapacityDropdown", c), "killsDropDown", kills);
		Btn("LaunchButton", c, create, "Launch");
		Btn("CancelCreate", c, create.gameObject, "SetActive", false);
		// The create button shows the prompt; CancelCreate hides it again.
		Btn("CreateGameButton", p, create.gameObject, "SetActive", true);
		Switch("JoinBack", p, MenuType.MP_LEVEL_SELECT);
		// The network manager holds the same server list the join panel fills.
		Set(network, "serverList", list);

		MenuLevelSelectMP multi = MenuOf<MenuLevelSelectMP>("MenuLevelSelectMP", MenuType.MP_LEVEL_SELECT, out p);
		p.gameObject.AddComponent<OnlineMode>();
		PlayerCount count = Make<PlayerCount>("PlayerCount", p);
		Set(count, "text", count.gameObject.AddComponent<Text>());
		Switch("FindGameButton", p, MenuType.MP_JOIN);
		Switch("MPBack", p, MenuType.START);

		// Both match-over menus come from one builder, the tag prefixing their object names.
		MenuMatchOverSP spOver = MatchOver<MenuMatchOverSP>("SP", MenuType.SP_MATCH_OVER);
		Click(Make<ShareButton>("SPShareButton", spOver.menuObj.transform), "Share");
		MenuMatchOverMP mpOver = MatchOver<MenuMatchOverMP>("MP", MenuType.MP_MATCH_OVER);
		p = mpOver.menuObj.transform;
		// Four rank images, MPRank1 to MPRank4, all inactive.
		Set(mpOver, "placeText", Make<Text>("MPPlace", p), "rankImages", Objs("MPRank", p, 4));
		// The share button starts inactive and is handed to MatchOverMPEnable.
		Set(p.gameObject.AddComponent<MatchOverMPEnable>(), "shareButton", Click(Make<ShareButton>("ShareButton", p, false), "Share").gameObject);

		MenuLoot loot = MenuOf<MenuLoot>("MenuLoot", MenuType.LOOT, out p);
		LootBox box = Make<LootBox>("LootBox", p);
		Set(box, "displayPoint", Obj("LootDisplay", box.transform).transform);
		Set(loot, "lootbox", box);
		// Continuing from the loot menu passes leaveMatch as true.
		Switch("LootContinue", p, MenuType.START, true);

		MenusManager menus = Make<MenusManager>("MenusManager", null);
		menus.menuLight = Obj("MenuLight", menus.transform);
		// The character menu comes before the start menu: going back to START closes CHARACTER
		// (hiding the menu character) before START shows it again.
		menus.menus = new Menu[] { character, start, single, multi, join, spOver, mpOver, loot };
	}

	private static T MatchOver<T>(string tag, MenuType type) where T : Menu
	{
		Transform p;
		T menu = MenuOf<T>("MenuMatchOver" + tag, type, out p);
		// Text fields are found by the names listed; their objects are named tag plus field, such
		// as SPstatsText.
		foreach (string f in new[] { "statsText", "coinsText", "totalCoinsText", "doubleCoinsText", "playerCoinsText" })
			Set(menu, f, Make<Text>(tag + f, p));
		Animation coins = Make<Animation>(tag + "Coins", p);
		coins.gameObject.AddComponent<CoinUIupdate>();
		// A 0.6 clip played once, calling UpdateCoinUI at 0.4.
		coins.clip = Clip("CoinsIn", 0.6f, false, 0.4f, "UpdateCoinUI");
		// The reward panel starts active, while the video and continue panels start inactive.
		GameObject reward = Obj(tag + "CoinReward", p), video = Obj(tag + "RewardVideo", p, false), next = Obj(tag + "Continue", p, false);
		// Collect calls AcceptCoins(false) and the double-coins button AcceptCoins(true).
		Btn(tag + "Collect", reward.transform, menu, "AcceptCoins", false);
		Btn(tag + "DoubleCoins", video.transform, menu, "AcceptCoins", true);
		Switch(tag + "ContinueButton", next.transform, MenuType.START, true);
		GameObject prize = Switch(tag + "PrizeButton", p, MenuType.LOOT);
		prize.AddComponent<Animation>();
		// The prize button gets its Animation before it is deactivated.
		prize.SetActive(false);
		PlayerList players = Make<PlayerList>(tag + "PlayerList", p);
		MatchInfoEntry row = Make<MatchInfoEntry>(tag + "PlayerRow", players.transform, false);
		Set(row, "visualTransform", Obj("Visual", row.transform).transform);
		foreach (string f in new[] { "nameText", "killsText", "deathsText", "aiText", "pingText" })
			Set(row, f, Make<Text>(f, row.transform));
		Set(players, "entryProto", row);
		// Only the multiplayer menu gets an invite entry.
		if (type == MenuType.MP_MATCH_OVER)
			Set(players, "inviteEntry", Click(Make<InviteButton>("InviteEntry", players.transform, false), "OnClick").gameObject);
		// The last Set returns the menu itself; the field names are used as they stand, capitals
		// included.
		return Set(menu, "coinAnim", coins, "rewardVidObj", video, "CoinRewardObj", reward, "ContinueObj", next, "prizeButton", prize,
			"playerList", players, "playAgainButton", Btn(tag + "PlayAgain", p, menu, "Rematch").gameObject);
	}

	private static void Levels(Transform panel, string tag, ServerList list, bool launch)
	{
		Transform group = Obj(tag + "Levels", panel).transform;
		// One button per Level value, named tag plus the value, such as SPLevel1; startSelected
		// holds only for the non-launching list and Level1.
		foreach (Level level in Enum.GetValues(typeof(Level)))
		{
			LevelButton b = Click(Make<LevelButton>(tag + level, group), "OnClick");
			Set(b, "level", level, "serverList", list, "launchGame", launch, "startSelected", !launch && level == Level.Level1,
				"highlight", Obj("Highlight", b.transform, false));
		}
	}

	private static T MenuOf<T>(string name, MenuType type, out Transform panel) where T : Menu
	{
		// The menu object is active under the canvas, while its panel starts inactive.
		T menu = Make<T>(name, canvas);
		menu.menuType = type;
		menu.menuObj = Obj(name + "Panel", menu.transform, false);
		panel = menu.menuObj.transform;
		return menu;
	}

	private static GameObject Switch(string name, Transform parent, MenuType type, bool leaveMatch = false)
	{
		// The switch button's own OnClick is wired, and its GameObject is returned; leaveMatch
		// defaults to false.
		return Click(Set(Make<MenuSwitchButton>(name, parent), "menuType", type, "leaveMatch", leaveMatch), "OnClick").gameObject;
	}

	/// <summary>A button on the component's object that calls the component's handler.</summary>
	private static T Click<T>(T target, string method) where T : Component
	{
		// Adds a new Button on each call, unlike LevelScenes.Click, which reuses one already
		// there.
		target.gameObject.AddComponent<Button>().onClick.AddPersistentListener(target, method);
		return target;
	}

	private static Button Btn(string name, Transform parent, UnityEngine.Object target, string method, object argument = null)
	{
		// Each call makes a new child object holding the button.
		Button b = Make<Button>(name, parent);
		b.onClick.AddPersistentListener(target, method, argument);
		return b;
	}

	private static GameObject[] Objs(string name, Transform parent, int n)
	{
		GameObject[] objs = new GameObject[n];
		for (int i = 0; i < n; i++)
			objs[i] = Obj(name + (i + 1), parent, false);
		return objs;
	}

	// Building helpers, shared with the level scenes and prefabs. A child gets its parent before its
	// components, so while a scene builds (or under a template) its Awake waits.

	public static GameObject Obj(string name, Transform parent, bool active = true)
	{
		// A RectTransform is given at creation; a null parent leaves the object at the root, and
		// the active state is set after parenting.
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static T Make<T>(string name, Transform parent, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	/// <summary>A clip of the given length sending its events to its object: time, method, time, method...</summary>
	public static AnimationClip Clip(string name, float length, bool loop, params object[] events)
	{
		// loop chooses WrapMode.Loop, otherwise WrapMode.Once.
		AnimationClip clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
		for (int i = 0; i < events.Length; i += 2)
			clip.AddEvent(new AnimationEvent { time = (float)events[i], functionName = (string)events[i + 1] });
		return clip;
	}

	/// <summary>Sets fields by name at any access level, as the inspector does: name, value, name, value...</summary>
	public static T Set<T>(T target, params object[] pairs)
	{
		for (int i = 0; i < pairs.Length; i += 2)
		{
			FieldInfo f = null;
			// The walk uses DeclaredOnly because GetField with NonPublic does not return private
			// fields declared on base classes; the most derived declaring class wins. A name
			// declared nowhere runs t to null and throws NullReferenceException.
			for (Type t = target.GetType(); f == null; t = t.BaseType)
				f = t.GetField((string)pairs[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			// SetValue throws ArgumentException when the value's type does not fit the field.
			f.SetValue(target, pairs[i + 1]);
		}
		// Returning the target lets calls chain, as in Click(Set(...)).
		return target;
	}
}
