/*
 * Builds the game's scenes in code: Start registers two scene factories with EngineHost, and each
 * factory runs one builder inside Build, which first makes a fresh root list and a fresh inactive
 * "Prefabs" holder. The builders create inactive roots through Root, hang children, components and
 * cross-references off them with the small helpers, and call Fill to give blank engine objects to
 * any public engine-typed field still null or empty. Only after the whole builder returns does
 * Build activate the listed roots, in creation order, so every reference is set before any
 * component wakes. BuildGame passes the catalog, the screen selector and the tip manager between
 * its sub-builders, so their order matters. FireEvent lets a caller fire animation events by
 * handler name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Common.Source.Achievements;
using Assets.Common.Source.Achievements.Triggers;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the scene files would hold, built in code: the splash (index 0) and "test" (title, game,
/// store, tips, managers), with the missions and the shop's catalog as scene data. Engine fields
/// that the code only needs to exist get blank objects named after the field.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Roots that the running builder wants woken. Build replaces the list, so roots from an
	/// earlier build are never woken again; Root relies on it, and before the first Build it is
	/// null.
	/// </summary>
	private static List<GameObject> _roots;
	/// <summary>
	/// Inactive parent of every template from Prefab and of the list row templates, so none of them
	/// wake. A new holder is made on each Build.
	/// </summary>
	private static GameObject _prefabs;

	/// <summary>
	/// Resets the engine, registers the scenes and loads the splash.
	/// </summary>
	public static void Start()
	{
		EngineHost.Reset();
		// The project's physics settings: fish (layer 10) pass through each other and the magnet (11).
		Physics2D.gravity = new Vector2(0, -3f);
		Physics2D.IgnoreLayerCollision(10, 10);
		Physics2D.IgnoreLayerCollision(10, 11);
		// Each registration stores a factory, and each time a factory runs it calls Build again,
		// so every build gets its own root list and prefab holder.
		EngineHost.RegisterScene("splash", () => Build(BuildSplash));
		EngineHost.RegisterScene("test", () => Build(BuildGame));
		EngineHost.LoadFirstScene();
		// Start returns only after one Step that follows the first load.
		EngineHost.Step();
	}

	/// <summary>
	/// The animation on the object reaches its event n (1-based): the logo's start and end, or an
	/// SFAnimatorNotifier's TriggeredActionN.
	/// </summary>
	public static string FireEvent(GameObject target, int n)
	{
		// An object with SFLogo maps n == 1 to the start handler and any other n to the finish
		// handler, so n = 2 and n = 7 both give "OnAnimationFinished". Other objects get n
		// appended, as in n = 3 → "OnTriggeredAction3", and nothing checks that such a handler
		// exists.
		string method = target.GetComponent<SFLogo>() != null
			? (n == 1 ? "OnAnimationStarted" : "OnAnimationFinished")
			: "OnTriggeredAction" + n;
		EngineHost.SendAnimationEvent(target, method);
		// The Step runs before the description is built, so whatever the handler changed has been
		// processed by then.
		EngineHost.Step();
		// Example: the splash logo with n = 1 gives "Logo event 1 (OnAnimationStarted)".
		return target.name + " event " + n + " (" + method + ")";
	}

	// Scene building: roots are made inactive, filled, then woken in order, as a scene load does.
	private static void Build(Action build)
	{
		_roots = new List<GameObject>();
		_prefabs = new GameObject("Prefabs");
		// The holder is deactivated before any template is added, so every template under it stays
		// inactive in the hierarchy.
		_prefabs.SetActive(false);
		build();
		// Roots wake in the order Root was called. Roots made with wake == false were never added
		// here and stay inactive.
		foreach (GameObject root in _roots)
		{
			root.SetActive(true);
		}
	}

	/// <summary>
	/// The root starts inactive, so components added while building do not wake early. With wake ==
	/// false the root is left out of _roots and stays off after Build.
	/// </summary>
	private static GameObject Root(string name, bool wake = true)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.SetActive(false);
		if (wake)
		{
			_roots.Add(gameObject);
		}
		return gameObject;
	}

	private static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject gameObject = new GameObject(name);
		// worldPositionStays is false, so the local position set next is measured from the parent.
		// A child of an inactive root or of _prefabs is inactive in the hierarchy until that
		// parent is.
		gameObject.transform.SetParent(parent.transform, false);
		gameObject.transform.localPosition = new Vector3(x, y, 0);
		return gameObject;
	}

	/// <summary>
	/// Each component gets its own child object, named name, so lookups by child name find it.
	/// </summary>
	private static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	private static RectTransform Rect(GameObject parent, string name, float height, float y = 0)
	{
		// Width is fixed at 100; only the height and the vertical offset vary.
		RectTransform rect = Child(parent, name, 0, y).AddComponent<RectTransform>();
		rect.sizeDelta = new Vector2(100, height);
		return rect;
	}

	private static Text Label(GameObject parent, string name, string text = "")
	{
		Text label = Add<Text>(parent, name);
		label.text = text;
		return label;
	}

	private static Button Button(GameObject parent, string name, UnityAction onClick = null)
	{
		GameObject gameObject = Child(parent, name);
		// The Image is added before the Button. When onClick is null, no listener is attached, and
		// the button is only stored or found by name.
		gameObject.AddComponent<Image>();
		Button button = gameObject.AddComponent<Button>();
		if (onClick != null)
		{
			button.onClick.AddListener(onClick);
		}
		return button;
	}

	private static GameObject Hidden(GameObject parent, string name)
	{
		GameObject gameObject = Child(parent, name);
		// Unlike Child, this object deactivates itself, so it stays off even after its root wakes.
		gameObject.SetActive(false);
		return gameObject;
	}

	/// <summary>
	/// An inactive template that Instantiate copies; effects remove themselves after a second.
	/// </summary>
	private static GameObject Prefab(string name, bool effect = false)
	{
		GameObject prefab = Child(_prefabs, name);
		if (effect)
		{
			prefab.AddComponent<scr_destroy>().delay = 1f;
			Fill(prefab.AddComponent<AudioSource>());
			Fill(prefab.AddComponent<scr_randompitch>());
		}
		return prefab;
	}

	/// <summary>
	/// Gives every empty public field of an engine type a blank object named after the field.
	/// </summary>
	private static T Fill<T>(T component) where T : Component
	{
		// The engine assembly is taken from GameObject's, so fields whose types are defined by the
		// game itself are never touched, even when they are components.
		Assembly engine = typeof(GameObject).Assembly;
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
			object value = field.GetValue(component);
			// A field is skipped unless its type, or its array element type, is an engine type
			// derived from UnityEngine.Object. It is also skipped when already set: an array
			// counts as set when it is non-null and non-empty, and a single value when
			// UnityEngine.Object's != says it is not null.
			if (type.Assembly != engine || !typeof(UnityEngine.Object).IsAssignableFrom(type)
				|| (field.FieldType.IsArray ? value != null && ((Array)value).Length > 0 : value as UnityEngine.Object != null))
			{
				continue;
			}
			UnityEngine.Object blank;
			// A GameObject or Transform field gets a new effect template named after the field. A
			// Transform field receives that template's transform rather than the object.
			if (type == typeof(GameObject) || type == typeof(Transform))
			{
				GameObject prefab = Prefab(field.Name, true);
				blank = type == typeof(Transform) ? (UnityEngine.Object)prefab.transform : prefab;
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				// A component field gets a new child of the filled component's own object,
				// carrying a component of the field's exact type.
				blank = Child(component.gameObject, field.Name).AddComponent(type);
			}
			else
			{
				// Other engine objects, such as clips or sprites, are created with the non-public
				// constructor allowed, and they are not attached to any object.
				blank = (UnityEngine.Object)Activator.CreateInstance(type, true);
				blank.name = field.Name;
			}
			if (field.FieldType.IsArray)
			{
				// An array gets exactly one element. For example, an empty AudioClip[] field named
				// "clips" becomes a one-element array holding a blank clip named "clips".
				Array array = Array.CreateInstance(type, 1);
				array.SetValue(blank, 0);
				field.SetValue(component, array);
			}
			else
			{
				field.SetValue(component, blank);
			}
		}
		return component;
	}

	// ---------------------------------------------------------

	private static void BuildSplash()
	{
		GameObject logo = Root("Logo");
		AudioSource music = logo.AddComponent<AudioSource>();
		music.clip = Blank<AudioClip>("LogoMusic");
		// With playOnAwake off, the clip does not start when the Logo root is activated by Build.
		music.playOnAwake = false;
		logo.AddComponent<Animator>();
		// Fill runs after the AudioSource and Animator are added, but it only fills SFLogo's own
		// public fields.
		Fill(logo.AddComponent<SFLogo>());

		// A separate root, woken after Logo because Root was called for it second.
		Fill(Root("ProgressBar").AddComponent<SFProgressBar>());
	}

	// ---------------------------------------------------------

	private static void BuildGame()
	{
		// The roots wake in this order: ShopManager, Paperdoll, LeaderBoards, SocialManager,
		// OfferManager, AudioMixer, AchievementsConfiguration, screen_selection, TipManager,
		// Canvas. TheGame and TheShop are left inactive.
		SFShopManager shop = Root("ShopManager").AddComponent<SFShopManager>();
		// The whole catalog is built under the shop root before anything wakes, and the returned
		// array is indexed further down by position.
		SFShopCategory[] categories = BuildCatalog(shop.gameObject);

		SFPaperdoll paperdoll = Root("Paperdoll").AddComponent<SFPaperdoll>();
		// The hat point sits 1 unit above the paperdoll, while the shoes and the costume slot sit
		// at its origin; the shoes also carry SpriteRenderers.
		paperdoll.DefaultHat = Child(paperdoll.gameObject, "DefaultHat", 0, 1).transform;
		paperdoll.DefaultLeftShoe = Add<SpriteRenderer>(paperdoll.gameObject, "DefaultLeftShoe").transform;
		paperdoll.DefaultRightShoe = Add<SpriteRenderer>(paperdoll.gameObject, "DefaultRightShoe").transform;
		paperdoll.CostumeSlot = Child(paperdoll.gameObject, "CostumeSlot").transform;

		Root("LeaderBoards").AddComponent<SFLeaderBoards>();
		Root("SocialManager").AddComponent<SFSocialManager>();
		BuildOffers(Root("OfferManager").AddComponent<SFOfferManager>());
		Fill(Root("AudioMixer").AddComponent<SFAudioMixer>());
		BuildMissions(Root("AchievementsConfiguration").AddComponent<SFBaitAchievementsConfiguration>());

		SFScreenSelection screens = Root("screen_selection").AddComponent<SFScreenSelection>();
		SFTipManager tips = Root("TipManager").AddComponent<SFTipManager>();
		GameObject canvas = Root("Canvas");
		// wake == false: the round and the store stay inactive after Build.
		GameObject game = Root("TheGame", false);
		GameObject store = Root("TheShop", false);

		screens.TheGame = game;
		screens.TheShop = store;
		// The sub-builders need screens, tips and categories already made. Fill(screens) and
		// Fill(tips) come last, so only fields the builders left empty receive blanks.
		BuildTitle(canvas, screens);
		// categories[1] is the upgrades category, given BuildCatalog's return order.
		BuildTips(canvas, tips, categories[1]);
		BuildRound(game, screens);
		BuildStore(store, canvas, screens, categories, tips);
		Fill(screens);
		Fill(tips);
	}

	/// <summary>
	/// The shop's catalog: consumables, upgrades with their levels, and apparel.
	/// </summary>
	private static SFShopCategory[] BuildCatalog(GameObject shop)
	{
		SFShopCategory consumables = Add<SFShopCategory>(shop, "Consumables");
		Item(consumables.gameObject, "fish_shake", "FishShake", SFShopItem.EShopItemType.SingleUse, 40);
		// The pack costs 150 and names fish_shake with an amount of 5.
		SFShopItem pack = Item(consumables.gameObject, "fish_shake_pack1", "FishShakePack", SFShopItem.EShopItemType.Pack, 150);
		pack.PackItemId = "fish_shake";
		pack.PackAmount = 5;

		SFShopCategory upgrades = Add<SFShopCategory>(shop, "Upgrades");
		string[] ids = { @global.UpgradeExtraFish, @global.UpgradeStamina, @global.UpgradeCoinMagnet, @global.UpgradeRepeller, @global.UpgradeTough, @global.UpgradeSwing, @global.UpgradeGreedy };
		string[] names = { "ExtraFish", "Stamina", "CoinMagnet", "Repeller", "Tough", "Swing", "Greedy" };
		for (int i = 0; i < ids.Length; i++)
		{
			SFShopItem good = Item(upgrades.gameObject, ids[i], names[i], SFShopItem.EShopItemType.Upgradable, 0);
			// Upgrade levels are children of their Upgradable item. Tough gets 2 levels and every
			// other upgrade gets 3, priced 100 × level. For example, Stamina gets "<id>_1" at 100,
			// "<id>_2" at 200 and "<id>_3" at 300.
			for (int level = 1; level <= (ids[i] == @global.UpgradeTough ? 2 : 3); level++)
			{
				Item(good.gameObject, ids[i] + "_" + level, names[i] + level, SFShopItem.EShopItemType.Upgrade, 100 * level);
			}
		}
		SFShopItem fishFry = Item(upgrades.gameObject, "fish_shake_upgrade", "FishFry", SFShopItem.EShopItemType.Upgradable, 0);
		// A single Upgrade level under FishFry, priced 300 and created locked.
		SFShopItem doubleFry = Item(fishFry.gameObject, "fish_shake_upgrade_one", "DoubleFishFry", SFShopItem.EShopItemType.Upgrade, 300);
		doubleFry.Locked = true;

		SFShopCategory hats = Add<SFShopCategory>(shop, "Hats");
		Apparel(hats.gameObject, "hat_cap", "Cap", SFBaitApparelItem.EBaitApparelItemType.Hat, "cap");
		Apparel(hats.gameObject, "hat_crown", "Crown", SFBaitApparelItem.EBaitApparelItemType.Hat, "crown");
		SFShopCategory costumes = Add<SFShopCategory>(shop, "Costumes");
		Apparel(costumes.gameObject, "costume_pirate", "Pirate", SFBaitApparelItem.EBaitApparelItemType.Costume, "pirate");
		SFShopCategory shoes = Add<SFShopCategory>(shop, "Shoes");
		Apparel(shoes.gameObject, "shoes_red", "Sneakers", SFBaitApparelItem.EBaitApparelItemType.Shoes, "sneaker_left", "sneaker_right");
		// The order is relied on elsewhere: 0 consumables, 1 upgrades, 2 hats, 3 costumes, 4
		// shoes. BuildGame passes index 1 to the tips, and BuildStore splits the lists by index.
		return new[] { consumables, upgrades, hats, costumes, shoes };
	}

	private static SFShopItem Item(GameObject parent, string id, string displayName, SFShopItem.EShopItemType type, int price)
	{
		// The item's object is named by its id.
		SFShopItem item = Add<SFShopItem>(parent, id);
		item.Id = id;
		item.DisplayName = displayName;
		item.ShopItemType = type;
		item.Price = price;
		// Fill comes after the plain fields are set and only touches engine-typed fields, so Id,
		// name, type and price are kept.
		return Fill(item);
	}

	/// <summary>
	/// Every apparel item costs 120 and is Equippable. Each prefab name becomes its own inactive
	/// template under _prefabs: hats and costumes get one, the shoes get a left and a right.
	/// </summary>
	private static void Apparel(GameObject parent, string id, string displayName, SFBaitApparelItem.EBaitApparelItemType type, params string[] prefabs)
	{
		SFBaitApparelItem item = Add<SFBaitApparelItem>(parent, id);
		item.Id = id;
		item.DisplayName = displayName;
		item.ShopItemType = SFShopItem.EShopItemType.Equippable;
		item.Price = 120;
		item.ApparelType = type;
		item.Prefabs = prefabs.Select(p => Prefab(p).transform).ToArray();
		Fill(item);
	}

	private static void BuildOffers(SFOfferManager offers)
	{
		// Each offer carries a blank icon sprite named after it and a coin reward of 50 or 80.
		offers.Offers.Add(new SFOffer { Id = "com.example.puzzle", Title = "Puzzles", Description = "Install and open it", Url = "https://apps.example/puzzle", RewardCoins = 50, Icon = Blank<Sprite>("PuzzlesIcon") });
		offers.Offers.Add(new SFOffer { Id = "com.example.racer", Title = "Racer", Description = "Install and open it", Url = "https://apps.example/racer", RewardCoins = 80, Icon = Blank<Sprite>("RacerIcon") });
	}

	/// <summary>
	/// Three slots; survival, avoiding, losing, bites, hits, coins and clothes.
	/// </summary>
	private static void BuildMissions(SFBaitAchievementsConfiguration configuration)
	{
		// The pause and game-over screens each build three mission panels, matching this count.
		configuration.MaxActiveAchievements = 3;
		configuration.Achievements = new[]
		{
			Mission("survive_10", "Survive 10 seconds", new SFRecordAchievementTrigger { Limit = 10 }, 20, true),
			Mission("avoid_5", "Avoid 5 fish", new SFSurvivalItemAvoidAchievementTrigger { Limit = 5 }, 30, false),
			Mission("lose_fast", "Get eaten within 15 seconds", new SFLoseAchievementTrigger { MaxTime = 15 }, 10, false),
			Mission("bites_3", "Get bitten 3 times", new SFSurvivalItemBiteAchievementTrigger { Limit = 3 }, 20, false),
			Mission("hits_3", "Bump into 3 fish", new SFSurvivalItemHitAchievementTrigger { Limit = 3 }, 20, false),
			Mission("coins_20", "Collect 20 coins", new SFVirtualItemUpdatedAchievementTrigger { ItemId = SFShopManager.CoinsId, Limit = 20 }, 40, false),
			Mission("wear_cap", "Swing wearing a cap", new SFVirtualItemEquipAchievementTrigger { ItemName = "cap", Limit = 1 }, 50, false),
		};
	}

	/// <summary>
	/// The reward is always coins (SFShopManager.CoinsId) in the given quantity, and the image is a
	/// blank sprite named by the id. Of the seven missions, only survive_10 passes resets == true.
	/// </summary>
	private static SFAchievement Mission(string id, string description, SFAchievementTrigger trigger, int coins, bool resets)
	{
		return new SFAchievement
		{
			Id = id, Description = description, Image = Blank<Sprite>(id), Trigger = trigger, ResetsOnReload = resets,
			Reward = new SFAchievementReward { VirtualItemId = SFShopManager.CoinsId, Quantity = coins }
		};
	}

	private static T Blank<T>(string name) where T : UnityEngine.Object
	{
		// The non-public constructor is allowed. The object is only named, never attached to a
		// GameObject.
		T blank = (T)Activator.CreateInstance(typeof(T), true);
		blank.name = name;
		return blank;
	}

	/// <summary>
	/// A mission panel with the children the code looks up by name.
	/// </summary>
	private static GameObject MissionPanel(GameObject parent, string name)
	{
		GameObject panel = Child(parent, name);
		Add<Image>(panel, "icon");
		Add<Image>(panel, "Image");
		Add<Image>(panel, "completed_icon");
		Label(panel, "Text");
		Label(panel, "progress_text");
		Label(panel, "reward");
		return panel;
	}

	/// <summary>
	/// The Animator goes on first, then the notifier. The callers here ignore the returned notifier
	/// and use the Animator or the object.
	/// </summary>
	private static SFAnimatorNotifier Animated(GameObject gameObject)
	{
		gameObject.AddComponent<Animator>();
		return gameObject.AddComponent<SFAnimatorNotifier>();
	}

	// ---------------------------------------------------------

	private static void BuildTitle(GameObject canvas, SFScreenSelection screens)
	{
		GameObject title = Child(canvas, "TheStartScreen");
		Animated(title);
		screens.TheStartScreen = title;
		Button(title, "PlayButton", screens.OnStartScreenPlayButtonClicked);
		Button(title, "ShopButton", screens.OnStartScreenShopButtonClicked);
		// Besides wiring the handlers, these three buttons are stored on screens so it can reach
		// them later; the Play and Shop buttons are not stored.
		screens.MusicButton = Button(title, "MusicButton", screens.OnMusicButtonToggle);
		screens.SoundButton = Button(title, "SoundButton", screens.OnSoundButtonToggle);
		screens.LeaderBoardsButton = Button(title, "LeaderBoardsButton", screens.OnLeaderBoardsButtonClicked);

		GameObject fader = Child(canvas, "Fader");
		Animated(fader);
		// Only the Animator is stored; the notifier stays on the object to relay its events.
		screens.Fader = fader.GetComponent<Animator>();

		GameObject banner = Child(canvas, "CanvasAnimator");
		Animated(banner);
		screens.CanvasAnimator = banner.GetComponent<Animator>();
		GameObject achieved = Hidden(banner, "AchievedPanel");
		Add<Image>(achieved, "icon");
		Label(achieved, "Text");
		// The achieved panel is a hidden child of the banner, with an icon and a text.
		screens.AchievedAchievementsPanel = achieved;

		GameObject pause = Hidden(canvas, "TheQuitConfirmation");
		pause.AddComponent<Animator>();
		screens.TheQuitConfirmation = pause;
		Button(pause, "ResumeButton", screens.OnBackButtonClicked);
		Button(pause, "PauseRetryButton", screens.OnRetryButtonClicked);
		Button(pause, "PauseShopButton", screens.OnShopButtonClicked);
		Button(pause, "QuitButton", screens.OnQuitButtonClicked);
		Button(pause, "ResetAllButton", screens.OnResetAllClicked);
		// Three panels, named "pausePanel 0" to "pausePanel 2", inside the hidden quit
		// confirmation.
		screens.QuitConfirmationAchievementsPanels = Enumerable.Range(0, 3).Select(i => MissionPanel(pause, "pausePanel " + i)).ToArray();

		// The box closes when tapped; its OK button shows only where a message asks for it.
		GameObject box = Hidden(canvas, "GenericMessageBox");
		box.AddComponent<Image>();
		box.AddComponent<Button>().onClick.AddListener(() => screens.OnGenericOkPressed(true));
		Label(box, "Message");
		Add<AudioSource>(box, "MessageSound");
		// The OK button's GameObject is stored, not the Button, and it calls the same handler as
		// tapping the box.
		screens.GenericMessageBoxOkButton = Button(box, "OkButton", () => screens.OnGenericOkPressed(true)).gameObject;
		screens.GenericMessageBox = box;

		// Day comes first and Night second. Each theme gets its own background object on the
		// canvas and a blank music clip named after it.
		screens.Themes = new[] { "Day", "Night" }.Select(name => new SFScreenSelection.Theme
		{
			Background = Child(canvas, name + "Background"), ThemeMusic = Blank<AudioClip>(name + "Music")
		}).ToArray();
	}

	private static void BuildTips(GameObject canvas, SFTipManager tips, SFShopCategory upgrades)
	{
		// Tips, rate and offer each get a hidden panel whose own Animator is handed to tips, and
		// every close button calls the same OnCloseButtonClicked.
		GameObject tipsUI = Hidden(canvas, "TipsUI");
		tips.TipsUI = tipsUI.AddComponent<Animator>();
		tips.UpgradeText = Label(tipsUI, "UpgradeText");
		// This tip row lives under TipsUI rather than _prefabs. Its prefix gives button names such
		// as "TipBuyButton".
		tips.ShopItemElement = Row(tipsUI, "TipElement", "Tip");
		Button(tipsUI, "TipCloseButton", tips.OnCloseButtonClicked);
		tips.UpgradesCategory = upgrades;

		GameObject rateUI = Hidden(canvas, "RateUI");
		tips.RateUI = rateUI.AddComponent<Animator>();
		Button(rateUI, "RateButton", tips.OnRateButtonClicked);
		Button(rateUI, "RateCloseButton", tips.OnCloseButtonClicked);

		GameObject offerUI = Hidden(canvas, "OfferUI");
		tips.OfferUI = offerUI.AddComponent<Animator>();
		// The button name comes out as "TipOfferButton", and its click goes to the element's own
		// handler.
		OfferRow(offerUI, "TipOffer", "TipOffer");
		Button(offerUI, "OfferCloseButton", tips.OnCloseButtonClicked);
	}

	/// <summary>
	/// A store row: texts, icon and the buy, upgrade and equip buttons (prefixed so each can be
	/// clicked by name).
	/// </summary>
	private static SFShopItemElement Row(GameObject parent, string name, string prefix)
	{
		GameObject row = Child(parent, name);
		// The height of 40 per row matches what List assumes when it sizes its frame.
		row.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 40);
		row.AddComponent<Animator>();
		SFShopItemElement element = row.AddComponent<SFShopItemElement>();
		element.NameText = Label(row, "Name");
		element.PriceText = Label(row, "Price");
		element.LevelText = Label(row, "Level");
		element.EquipText = Label(row, "Equip");
		element.IconImage = Add<Image>(row, "Icon");
		// These buttons get no listener here. For example, prefix "Shop" gives "ShopBuyButton",
		// "ShopUpgradeButton" and "ShopEquipButton".
		element.BuyButton = Button(row, prefix + "BuyButton");
		element.UpgradeButton = Button(row, prefix + "UpgradeButton");
		element.EquipButton = Button(row, prefix + "EquipButton");
		return element;
	}

	private static SFOfferElement OfferRow(GameObject parent, string name, string prefix)
	{
		GameObject row = Child(parent, name);
		row.AddComponent<Animator>();
		SFOfferElement element = row.AddComponent<SFOfferElement>();
		element.TitleText = Label(row, "Title");
		element.DescriptionText = Label(row, "Description");
		element.RewardText = Label(row, "Reward");
		element.IconImage = Add<Image>(row, "Icon");
		// Unlike the store row, the offer button is wired to the element's own handler.
		Button(row, prefix + "Button", element.OnOfferButtonClicked);
		return element;
	}

	// ---------------------------------------------------------

	/// <summary>
	/// The round: camera with the game system, the player on the rope, the fish, coins and the UI.
	/// </summary>
	private static void BuildRound(GameObject game, SFScreenSelection screens)
	{
		GameObject cameraObject = Child(game, "GameCamera", 0, -3.5f);
		// The store camera is tagged MainCamera as well, and each camera sits under a root that
		// Build leaves inactive.
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioSource>();
		scr_system system = cameraObject.AddComponent<scr_system>();
		system.music = Add<AudioSource>(game, "Music");
		system.music.loop = true;

		// The rope hangs from a fixed top; the player swings on it.
		GameObject rope = Child(game, "Rope");
		// A kinematic body at the rope's origin; it is both the hinge's connected body and
		// player.rope.
		Rigidbody2D ropeTop = Child(rope, "RopeTop", 0, 0).AddComponent<Rigidbody2D>();
		ropeTop.isKinematic = true;
		ropeTop.gameObject.AddComponent<scr_nullcollision>();
		GameObject constraint = Child(rope, "constraint", 0, 0);
		system.rope_parent = rope.transform;

		// The player hangs 5 units below the rope top.
		GameObject playerObject = Child(game, "Player", 0, -5f);
		playerObject.layer = 9;
		Rigidbody2D body = playerObject.AddComponent<Rigidbody2D>();
		body.mass = 40;
		playerObject.AddComponent<CircleCollider2D>().radius = 0.7f;
		HingeJoint2D hinge = playerObject.AddComponent<HingeJoint2D>();
		hinge.connectedBody = ropeTop;
		// The anchor is in the player's local space. Player at y = -5 plus an anchor of (0, 5)
		// puts the pivot at y = 0, where RopeTop sits.
		hinge.anchor = new Vector2(0, 5);
		scr_player player = playerObject.AddComponent<scr_player>();
		player.rope = ropeTop;
		player.constraint = constraint.transform;
		player.fishparent = Child(playerObject, "fishparent").transform;
		player.directions = Child(playerObject, "directions").transform;
		player.KeyboardDirections = Child(playerObject, "KeyboardDirections").transform;
		GameObject magnet = Child(playerObject, "MagnetCollider");
		// Layer 11 is the one Start sets to ignore fish (layer 10). As a trigger, the magnet does
		// not push bodies.
		magnet.layer = 11;
		player.MagnetCollider = magnet.AddComponent<CircleCollider2D>();
		player.MagnetCollider.isTrigger = true;
		player.aud = playerObject.AddComponent<AudioSource>();
		player.ZapEffect = Prefab("ZapEffect", true);
		system.pref_player = playerObject.transform;

		SFLineCreator line = Child(rope, "RopeLine").AddComponent<SFLineCreator>();
		line.gameObject.AddComponent<MeshFilter>();
		line.gameObject.AddComponent<MeshRenderer>();
		scr_rope ropeLine = line.gameObject.AddComponent<scr_rope>();
		ropeLine.line = line;
		// The drawn rope has two points, the rope top and the player.
		ropeLine.ropeparts = new[] { ropeTop.transform, playerObject.transform };
		ropeLine.width = 0.1f;

		// The UI of the round.
		GameObject ui = Child(game, "GameUI");
		screens.PauseButton = Button(ui, "PauseButton", screens.OnChangeGameState);
		// The same Button object is stored on both player and screens, and system gets both arrows
		// in the next line.
		player.LeftButton = screens.LeftButton = Button(ui, "LeftButton");
		player.RightButton = screens.RightButton = Button(ui, "RightButton");
		system.arrow_buttons = new[] { player.LeftButton, player.RightButton };
		player.FishShakeButon = Button(ui, "FishShakeButton", player.OnShakeOffButtonPressed);
		// The count label sits inside the shake button and is not stored on any component.
		Label(player.FishShakeButon.gameObject, "FishShakeCount");
		system.staminaBar = Add<Image>(ui, "StaminaBar");
		system.staminaBarRed = Add<Image>(ui, "StaminaBarRed");
		system.play_timer = Label(ui, "PlayTimer");
		system.best_time = Label(ui, "BestTime");
		system.uicoins = Label(ui, "Coins");
		system.timeranim = Add<Animator>(ui, "TimerAnim");
		system.coinanim = Add<Animator>(ui, "CoinAnim");
		GameObject topScore = Hidden(ui, "TheTopScore");
		Animated(topScore);
		Label(topScore, "TopScoreText", "Top score!");
		system.TheTopScore = topScore;
		GameObject completed = Child(ui, "CompletedAchievementsPanel");
		system.CompletedAchievementsPanel = completed;
		GameObject completedPanel = Child(completed, "achievementPanel 0");
		Add<Image>(completedPanel, "icon");
		Label(completedPanel, "Text");
		Label(completedPanel, "reward");
		system.MissionCompletedAudioSource = Add<AudioSource>(ui, "MissionCompletedAudio");
		// Three blank clips, named MissionCompleted1 to MissionCompleted3.
		system.MissionCompletedClips = Enumerable.Range(1, 3).Select(i => Blank<AudioClip>("MissionCompleted" + i)).ToArray();

		// The lose screen must come before Fill(system) so that lose_screen and UIanim are already
		// set when Fill runs.
		BuildLoseScreen(ui, system, screens);
		BuildCreatures(system);

		// Scenery and widgets.
		scr_UVscroll water = Child(game, "Water", 0, -7).AddComponent<scr_UVscroll>();
		water.ren = water.gameObject.AddComponent<MeshRenderer>();
		water.ren.material = new Material();
		water.scroll = new Vector2(0.1f, 0);
		// With gravity scale 0, the fin does not fall under the -3 gravity set in Start.
		GameObject fin = Child(game, "SharkFin", 5, -6.5f);
		fin.AddComponent<Rigidbody2D>().gravityScale = 0;
		fin.AddComponent<scr_sharkfin>().spd = 1;
		Child(game, "Sun", 4, 4).AddComponent<scr_positionHolder>();
		SFFps fps = Child(ui, "Fps").AddComponent<SFFps>();
		fps.txt = fps.gameObject.AddComponent<Text>();

		screens.Keyboardshortcuts = Child(ui, "Keyboardshortcuts");
		screens.LeftDirections = Child(ui, "LeftDirections");
		screens.RightDirections = Child(ui, "RightDirections");
		// These Fills come last, so every reference set above is kept and only the fields still
		// empty get blanks.
		Fill(player);
		Fill(system);
	}

	private static void BuildLoseScreen(GameObject ui, scr_system system, SFScreenSelection screens)
	{
		GameObject uiAnimator = Child(ui, "UI");
		system.UIanim = uiAnimator.AddComponent<Animator>();
		GameObject loseObject = Child(uiAnimator, "LoseScreen");
		loseObject.AddComponent<SFAnimatorNotifier>();
		scr_loseUI lose = loseObject.AddComponent<scr_loseUI>();
		system.lose_screen = lose;
		string[] titles = { "Snack", "Survivor", "Legend" };
		// Each title is a hidden object such as "title_Snack" holding a TitleText label. The
		// lambda returns the label's parent, so lose.titles holds the hidden objects, not the
		// labels.
		lose.titles = titles.Select(t => Label(Hidden(loseObject, "title_" + t), "TitleText", t).transform.parent.gameObject).ToArray();
		// Three times for three titles, in the same order: Snack 0, Survivor 20, Legend 60.
		lose.title_times = new[] { 0f, 20f, 60f };
		lose.CurrentTimeText = Label(loseObject, "CurrentTime");
		lose.BestTimeText = Label(loseObject, "BestTimeText");
		lose.bestTimeTitle = Label(loseObject, "BestTimeTitle");
		lose.tipsText = Label(loseObject, "TipsText");
		lose.RankText = Label(loseObject, "RankText");
		lose.LeaderBoardsButton = Button(loseObject, "LoseLeaderBoardsButton", screens.OnLeaderBoardsButtonClicked);
		screens.FacebookButton = Button(loseObject, "FacebookButton", screens.OnFaceBookButtonClicked);
		screens.TwitterButton = Button(loseObject, "TwitterButton", screens.OnTwitterButtonClicked);
		// Both share buttons are wired but start non-interactable.
		screens.FacebookButton.interactable = screens.TwitterButton.interactable = false;
		Button(loseObject, "RetryButton", screens.OnRetryButtonClicked);
		Button(loseObject, "LoseShopButton", screens.OnShopButtonClicked);
		Button(loseObject, "AchievementsButton", screens.OnAchievementsButtonClicked);
		// Three panels, named "gameOverPanel 0" to "gameOverPanel 2", on the lose screen.
		screens.GameOverScreenAchievementsPanels = Enumerable.Range(0, 3).Select(i => MissionPanel(loseObject, "gameOverPanel " + i)).ToArray();
	}

	/// <summary>
	/// Prefabs of the fish, the big shark, the harpoon row and the coin.
	/// </summary>
	private static void BuildCreatures(scr_system system)
	{
		system.fishes = new[] { Fish("fish", false, false).transform, Fish("flyfish", true, false).transform };
		system.shark = Fish("shark", false, true).transform;
		GameObject harpoon = Prefab("vertical_fish");
		SFVerticalFish vertical = harpoon.AddComponent<SFVerticalFish>();
		vertical.bubbles = Add<ParticleSystem>(harpoon, "bubbles");
		// The harpoon's fish is a separate template under _prefabs, not a child of vertical_fish.
		vertical.fish = Fish("harpoon_fish", false, false).transform;
		vertical.delay = 1.5f;
		system.vertical_fish = harpoon.transform;

		GameObject coin = Prefab("coin");
		Rigidbody2D coinBody = coin.AddComponent<Rigidbody2D>();
		coinBody.gravityScale = 1;
		// The coin falls under gravity, and its trigger collider detects overlaps without blocking
		// bodies.
		coin.AddComponent<CircleCollider2D>().isTrigger = true;
		scr_coin script = coin.AddComponent<scr_coin>();
		script.gfx = Child(coin, "gfx").transform;
		Fill(script);
		system.coin = coin.transform;
	}

	private static GameObject Fish(string name, bool canFly, bool big)
	{
		GameObject fish = Prefab(name);
		fish.layer = 10;
		fish.AddComponent<Rigidbody2D>();
		// A big fish gets radius 0.8 and any other fish 0.3. The shark is the only big one.
		fish.AddComponent<CircleCollider2D>().radius = big ? 0.8f : 0.3f;
		fish.AddComponent<AudioSource>();
		scr_shark shark = fish.AddComponent<scr_shark>();
		shark.canfly = canFly;
		shark.big_shark = big;
		shark.verspeed = 20;
		shark.anim = Add<Animator>(fish, "anim");
		shark.gfx = Child(fish, "gfx").transform;
		// Three sprites under gfx, matching the three colors below.
		shark.sprites = Enumerable.Range(0, 3).Select(i => Add<SpriteRenderer>(shark.gfx.gameObject, "sprite" + i)).ToArray();
		shark.colors = new[] { Color.red, new Color(0.2f, 0.4f, 1f), new Color(0.9f, 0.5f, 0.9f) };
		// The snout's push collider: touching with it is a bump, not a bite.
		CircleCollider2D push = Child(fish, "push", -0.45f, 0).AddComponent<CircleCollider2D>();
		push.radius = 0.15f;
		// The push collider shares the fish's layer, so the layer rules set in Start apply to it
		// as well.
		push.gameObject.layer = 10;
		shark.push_collider = push;
		Fill(shark);
		return fish;
	}

	// ---------------------------------------------------------

	/// <summary>
	/// The store: main, offers, shop and upgrade pages side by side, with its own camera; its
	/// "not enough coins" warning.
	/// </summary>
	private static void BuildStore(GameObject storeObject, GameObject canvas, SFScreenSelection screens, SFShopCategory[] categories, SFTipManager tips)
	{
		SFBaitStore store = storeObject.AddComponent<SFBaitStore>();
		store.MainCamera = Child(storeObject, "StoreCamera", 0, 0).AddComponent<Camera>();
		// The camera is pulled back to z = -10, while the pages stay at z = 0.
		store.MainCamera.transform.localPosition = new Vector3(0, 0, -10);
		store.MainCamera.gameObject.tag = "MainCamera";
		store.Background = Child(storeObject, "Background").AddComponent<MeshRenderer>();
		store.Background.sharedMaterial = new Material();
		store.CoinTextFields = new[] { Label(storeObject, "StoreCoins") };
		store.FishFryCountText = Label(storeObject, "FishFryCount");
		// On the canvas: the tips after a loss warn with it while the store is hidden.
		GameObject notEnough = Hidden(canvas, "TheNotEnoughCoins");
		Label(notEnough, "NotEnoughText", "Not enough coins!");
		Button(notEnough, "NotEnoughCoinsBackButton", store.OnNotEnoughCoinsBackButtonClicked);
		Button(notEnough, "GetMoreCoinsButton", store.OnGetMoreCoinsClicked);
		store.TheNotEnoughCoins = notEnough;

		// The pages stand side by side at x = 0, 20, 40 and 60, all at y = 100.
		store.MainPage = Page(storeObject, "MainPage", 0, new Color(0.2f, 0.5f, 0.9f));
		Button(store.MainPage.gameObject, "StoreShopButton", store.OnShopButtonClicked);
		Button(store.MainPage.gameObject, "StoreUpgradeButton", store.OnUpgradeButtonClicked);
		Button(store.MainPage.gameObject, "FreeCoinsButton", store.OnGetFreeCoinsClicked);
		Button(store.MainPage.gameObject, "BuyCoinsButton", () => store.OnBuyCoinsClicked(false));
		Button(store.MainPage.gameObject, "StoreExitButton", screens.OnGameButtonClicked);

		store.ShopPage = Page(storeObject, "ShopPage", 20, new Color(0.9f, 0.6f, 0.2f));
		// The shop list takes every category except upgrades (index 1), which goes to the upgrade
		// list alone.
		List(store.ShopPage.gameObject, "ShopList", store, "Shop", categories[0], categories[2], categories[3], categories[4]);
		Button(store.ShopPage.gameObject, "ShopBackButton", store.OnBackButtonClicked);

		store.UpgradePage = Page(storeObject, "UpgradePage", 40, new Color(0.3f, 0.8f, 0.3f));
		SFShopList upgradeList = List(store.UpgradePage.gameObject, "UpgradeList", store, "Upgrade", categories[1]);
		upgradeList.gameObject.AddComponent<SFExpandableList>().ExpandSound = Blank<AudioClip>("ExpandSound");
		Button(store.UpgradePage.gameObject, "UpgradeBackButton", store.OnBackButtonClicked);
		// The tip manager shares this upgrade list with the store.
		tips.UpgradeList = upgradeList;

		store.OffersPage = Page(storeObject, "OffersPage", 60, new Color(0.8f, 0.3f, 0.8f));
		store.OffersPage.AlternatePageColor = new Color(0.9f, 0.8f, 0.2f);
		GameObject offerList = Child(store.OffersPage.gameObject, "OfferList");
		offerList.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 120);
		ScrollRect offerScroll = offerList.AddComponent<ScrollRect>();
		offerScroll.content = Child(offerList, "OfferContent").AddComponent<RectTransform>();
		// The offer row template lives under _prefabs with prefix "Offer", so its button is named
		// "OfferButton".
		offerList.AddComponent<SFOfferList>().ElementPrefab = OfferRow(_prefabs, "OfferRow", "Offer");
		SFList coinPacks = Hidden(store.OffersPage.gameObject, "CoinPacks").AddComponent<SFList>();
		coinPacks.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 60);
		// Three pack rows, 30, 40 and 50 tall, named "CoinPack30", "CoinPack40" and "CoinPack50".
		coinPacks.Items = new[] { 30, 40, 50 }.Select(h => CoinPack(coinPacks.gameObject, "CoinPack" + h, h)).ToArray();
		store.OffersPage.ItemLists = new[] { offerList, coinPacks.gameObject };
		// The lists and tabs go by index: the first tab and the offer list are active, the second
		// tab and the coin packs start hidden.
		store.OffersPage.Buttons = new[] { Child(store.OffersPage.gameObject, "FreeCoinsTab"), Hidden(store.OffersPage.gameObject, "CoinPacksTab") };
		Button(store.OffersPage.gameObject, "OffersBackButton", store.OnBackButtonClicked);
		screens.OffersPage = store.OffersPage.gameObject;
		screens.GetMoreCoinsButtons = new[] { Button(storeObject, "StoreGetMoreCoinsButton", store.OnGetMoreCoinsClicked) };
		// Filled last, after every explicit reference above.
		Fill(store);
	}

	private static RectTransform CoinPack(GameObject list, string name, float height)
	{
		RectTransform rect = Rect(list, name, height);
		rect.gameObject.AddComponent<Animator>();
		Label(rect.gameObject, "Label", name);
		return rect;
	}

	private static SFBaitStorePage Page(GameObject store, string name, float x, Color color)
	{
		SFBaitStorePage page = Child(store, name, x, 100).AddComponent<SFBaitStorePage>();
		page.PageColor = color;
		// Empty arrays rather than null, so a page with no lists or tabs still has arrays to go
		// through. The offers page replaces both.
		page.ItemLists = new GameObject[0];
		page.Buttons = new GameObject[0];
		return page;
	}

	private static SFShopList List(GameObject page, string name, SFBaitStore store, string prefix, params SFShopCategory[] categories)
	{
		// The frame and its content are as tall as the rows (40 each) that the list makes.
		float height = 40 * categories.Sum(c => c.GetComponentsInChildren<SFShopItem>(true).Count(i => i.ShopItemType != SFShopItem.EShopItemType.Upgrade));
		GameObject listObject = Child(page, name);
		listObject.AddComponent<RectTransform>().sizeDelta = new Vector2(100, height);
		ScrollRect scroll = listObject.AddComponent<ScrollRect>();
		scroll.content = Rect(listObject, name + "Content", height);
		// RowLayout stacks the rows from the top of this content each LateUpdate.
		scroll.content.gameObject.AddComponent<RowLayout>();
		SFShopList list = listObject.AddComponent<SFShopList>();
		list.Categories = categories;
		list.Content = scroll.content;
		list.Store = store;
		// The row template sits under _prefabs and is named after the list, for example
		// "ShopListRow" with prefix "Shop".
		list.ElementPrefab = Row(_prefabs, name + "Row", prefix);
		return list;
	}
}
