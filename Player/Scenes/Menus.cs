/*
 * Builds the title screen, the world map and several prefabs in code, creating GameObjects and
 * filling their serialized fields by name through Set. RegisterMenus hands each builder to Host
 * under a scene name or prefab path, so a builder runs only when Host asks for that name.
 * BuildMain creates the UI canvas and its forms in a fixed order and ends with MetaMain, which
 * completes forms it looks up by type name. BuildMap lays out worlds, levels, map bounds and chest
 * spots from the shared constants LevelX, LevelStep and WorldStep, so changing one constant moves
 * all of them together.
 */
using System;
using Spine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The title screen and world map: the "Main" scene (UI forms), the additive "Map" scene and the start-world prefab.
public static partial class Scenes
{
	// World-space layout of the map: level l of world w sits at (LevelX + LevelStep * l, WorldStep * w).
	public const float LevelX = -8f, LevelStep = 8f, WorldStep = 20f;

	/// <summary>
	/// Levels are 0-based here: world 0, level 0 sits at (-8, 0), and world 1, level 2 at (-8 + 8 *
	/// 2, 20 * 1) = (8, 20).
	/// </summary>
	public static Vector2 LevelPosition(int worldIndex, int levelIndex)
	{
		return new Vector2(LevelX + LevelStep * levelIndex, WorldStep * worldIndex);
	}

	static partial void RegisterMenus()
	{
		// Only the builder delegates are stored at this point; nothing is constructed until the
		// scene or prefab is requested.
		Host.RegisterScene("Main", BuildMain);
		Host.RegisterScene("Map", BuildMap);
		Host.RegisterPrefab("UI/StartWorld", BuildStartWorld);
		// The 64 by 64 preferred size sets the icon's size inside a layout group; BuildPlay uses
		// this prefab as the level card's enemy icon.
		Host.RegisterPrefab("Player/EnemyIcon", () =>
		{
			var icon = new GameObject("EnemyIcon", typeof(RectTransform), typeof(Image), typeof(UIEnemyIcon));
			var element = icon.AddComponent<LayoutElement>();
			element.preferredWidth = element.preferredHeight = 64f;
			return icon;
		});
		Host.RegisterPrefab("Player/Achievement", BuildAchievementEntry);
		// This registers seven totem prefabs, "UI/Totems/Totem0" through "UI/Totems/Totem6", and
		// each one builds the totem with its own index.
		for (int i = 0; i < 7; i++)
		{
			// A C# for loop shares one variable across iterations, so the lambdas need this
			// per-iteration copy; capturing i directly would make every totem see 7 once the loop
			// ends.
			int n = i;
			Host.RegisterPrefab("UI/Totems/Totem" + n, () => BuildTotem(n));
		}
	}

	#region Main

	private static void BuildMain()
	{
		Make<CInput>("CInput");
		Make<EventSystem>("EventSystem");
		var uiCamera = Make<Camera>("UICamera");
		uiCamera.orthographic = true;
		// The character is built first because BuildCharacterShop further down receives it.
		var character = BuildCharacter();

		var ui = Canvas("UI");
		ui.AddComponent<UIManager>();
		var root = ui.transform;

		var shopKeeper = ShopKeeper();
		// The map form starts hidden and closable, and its "Locked" child holds the locked-level
		// text and close button.
		var map = Form<UIFormMap>(root, false, true);
		Set(map, "useLockedUi", true);
		var locked = Make("Locked", map.transform);
		Set(map, "lockedObj", locked);
		Set(map, "lockedModifier", locked.AddComponent<UIScaleModifier>());
		Set(map, "lockedText", Label("Text", locked.transform, ""));
		Set(map, "lockedButton", Button<UIButton>("Close", locked.transform, "BTN_CLOSE"));
		Set(map, "settingsButton", Button<UIButtonBehaviour>("SettingsButton", map.transform, "LABEL_SETTINGS"));
		Set(map, "shopButton", Button<UIButtonBehaviour>("ShopButton", map.transform, "LABEL_SHOP"));
		Set(map, "achievementsButton", Button<UIButtonNotification>("AchievementsButton", map.transform, "LABEL_ACHIEVEMENTS"));
		Set(map, "dailyChestButton", Button<UIButtonNotification>("DailyChestButton", map.transform, "LABEL_DAILY_REWARD"));
		Set(map, "socialGiftsButton", Button<UIButtonNotification>("SocialGiftsButton", map.transform, "GIFT_RECEIVED"));
		Set(map, "facebookButton", Button<UIButtonBehaviour>("FacebookButton", map.transform, "BTN_CONNECT"));
		var sign = Make<UIMapWorldSign>("WorldSign", map.transform);
		Set(sign, "label", Label("Label", sign.transform, ""));
		Set(map, "worldSign", sign);
		// With worldPositionStays false, the shopkeeper keeps its local position, rotation and
		// scale under the map form instead of staying at its world position.
		shopKeeper.transform.SetParent(map.transform, false);

		// The title form is created visible and closable.
		var main = Form<UIFormMain>(root, true, true);
		// The CanvasGroup is added before the fade modifier on the same object; on hide, that
		// modifier takes the alpha from 1 to 0 over 0.5 seconds.
		main.gameObject.AddComponent<CanvasGroup>();
		var fade = main.gameObject.AddComponent<UICanvasGroupModifier>();
		Set(fade, "_from", 1f);
		Set(fade, "_to", 0f);
		Set(fade, "_duration", 0.5f);
		Set(main, "_hideModifiers", new[] { new UIForm.VModifier { modifier = fade } });
		Set(main, "buttonTapToStart", Button<UIButton>("TapToStart", main.transform, "BTN_TAP_TO_START"));
		Set(main, "assetWorldId", 1);

		Form<UIFormMainOverlay>(root, false);

		var bar = CurrencyBar(root);
		var energy = Get<UIButtonBehaviour>(bar, "energyButton");
		// This label gets no key, so Label adds no UILocalizedText; the separate UILocalizedText
		// added on the next line becomes the bar's energy timer text, and the bar also receives
		// ENERGY_FULL as its "full" key.
		var time = Label("Time", energy.transform, "");
		Set(bar, "energyTimeText", time.gameObject.AddComponent<UILocalizedText>());
		Set(bar, "energyFullKey", "ENERGY_FULL");
		Set(bar, "energyImage", Make<Image>("Icon", energy.transform));

		// The energy bar form is created after the play form, so it is a later sibling under the
		// canvas and Unity UI draws it over the play card.
		BuildPlay(root);
		EnergyBar(bar, root);

		Form<UIFormSettings>(root, false, true);
		BuildCharacterShop(root, character);
		var achievements = Animated(Form<UIFormAchievements>(root, false, true));
		Set(achievements, "achievementPrefab", Prefab<UIAchievement>("Player/Achievement"));
		Set(achievements, "buttonGameService", GameServicesButton(achievements.transform));
		Form<UIFormDailyReward>(root, false, true);
		Form<UIFormGift>(root, false);
		BuildShopEnergy(root);
		BuildShopIAP(root);
		BuildSocialForms(root);
		Form<UIFormRateMyApp>(root, false);
		var narrator = Form<UIFormNarrator>(root, false);
		// There are six narrator entries: entry i gets key (ENarrator)i and assetId 90 + i, so
		// entry 0 has 90 and entry 5 has 95.
		var characters = new UIFormNarrator.Character[6];
		for (int i = 0; i < characters.Length; i++) characters[i] = new UIFormNarrator.Character { key = (ENarrator)i, assetId = 90 + i };
		Set(narrator, "characters", characters);
		BuildBuyConfirmation(root);
		Form<UIFormConfirmation>(root, false, true);
		BuildPleaseWait(root);

		var quit = Form<UIFormQuitConfirmation>(root, false, true);
		Set(quit, "label", Label("Label", quit.transform, "", "LABEL_QUIT_CONFIRM"));
		Set(quit, "buttonYes", Button<UIButtonBehaviour>("Yes", quit.transform, "BTN_YES"));
		Set(quit, "buttonNo", Button<UIButtonBehaviour>("No", quit.transform, "BTN_NO"));
		Set(quit, "buttonClose", Button<UIButton>("Close", quit.transform, "BTN_CLOSE"));
		// MetaMain runs last because it finds each form by its type name under root; a form
		// created after this call, or missing, would not be found and its lookup would fail.
		MetaMain(root);
	}

	// The shopkeeper on the map: after a level, when the character shop found new items, he pops up with his line
	// (the first time NPC_SHOP_FIRST) and goes when tapped or after a while. Made before the map form (then put on
	// it), so that it has started and listens before the form's Start hides the form and the shop's Start reports.
	private static UIShopKeeperBehaviour ShopKeeper()
	{
		// The RectTransform is added by hand so that the shopkeeper can sit under the map form's
		// UI hierarchy.
		var shopKeeper = Make<UIShopKeeperBehaviour>("ShopKeeper");
		shopKeeper.gameObject.AddComponent<RectTransform>();
		var keeper = Button<UIButton>("Keeper", shopKeeper.transform, null);
		var pop = keeper.gameObject.AddComponent<UIScaleModifier>();
		// The pop modifier scales the keeper from zero over 0.3 seconds; it is the only entry in
		// the shopkeeper's modifiers.
		Set(pop, "_from", Vector3.zero);
		Set(pop, "_duration", 0.3f);
		Set(shopKeeper, "shopKeeperAnimator", keeper.gameObject.AddComponent<Animator>());
		Set(shopKeeper, "speechText", keeper.GetComponentInChildren<Text>());
		Set(shopKeeper, "modifiers", new UIModifier[] { pop });
		Set(shopKeeper, "parent", keeper.gameObject);
		Set(shopKeeper, "input", keeper);
		Set(shopKeeper, "firstShowKey", "NPC_SHOP_FIRST");
		Set(shopKeeper, "newItemsKey", "NPC_SHOP_NEW_ITEMS");
		return shopKeeper;
	}

	// The level card: number, world, objectives, enemies, energy cost and the Play button.
	private static void BuildPlay(Transform root)
	{
		var play = Form<UIFormPlay>(root, false, true);
		var t = play.transform;
		Set(play, "levelNumber", Label("LevelNumber", t, ""));
		Set(play, "levelName", Label("LevelName", t, ""));
		// Each of the three objective rows gets its own label and empty greyscale and tint image
		// lists.
		var objectives = new UILargeObjective[3];
		for (int i = 0; i < objectives.Length; i++)
		{
			objectives[i] = Make<UILargeObjective>("Objective" + i, t);
			Set(objectives[i], "text", Label("Text", objectives[i].transform, ""));
			Set(objectives[i], "toGreyscale", new Image[0]);
			Set(objectives[i], "toTint", new Image[0]);
		}
		Set(play, "objectives", objectives);
		var cost = Make("EnergyCost", t);
		Make<Image>("Icon", cost.transform);
		// The cost shown is the fixed text "1".
		Label("Amount", cost.transform, "1");
		Label("Label", cost.transform, "", "ENERGY");
		var button = Button<UIButtonEnergy>("PlayButton", t, "BTN_PLAY");
		// Button has already made a "Text" child keyed BTN_PLAY, so this lookup returns that
		// child; energyText is a second label with the same key.
		Set(button, "withoutEnergyText", button.GetComponentInChildren<Text>());
		Set(button, "energyText", Label("Text", button.transform, "", "BTN_PLAY"));
		Set(button, "energyIconObject", cost);
		Set(button, "animateUsage", new UIModifier[0]);
		Set(button, "animateRefill", new UIModifier[0]);
		Set(play, "playButton", button);
		Set(play, "backButton", Button<UIButton>("BackButton", t, "BTN_CLOSE"));
		var connect = Button<UIButtonBehaviour>("FacebookButton", t, "BTN_CONNECT");
		Set(play, "facebookButton", connect);
		Set(play, "inviteButton", Button<UIButtonBehaviour>("InviteButton", t, "BTN_INVITE"));
		Set(play, "unitPrefab", Prefab<RectTransform>("Player/EnemyIcon"));
		// The card's Facebook connect button is passed to the leaderboard builder as well as
		// stored in the form.
		Set(play, "leaderboardContent", LeaderboardContent(t, connect));
	}

	// Redbeard on the title screen and in the shop: a Spine skeleton with a weapon slot.
	private static UICharacter BuildCharacter()
	{
		var character = Make<UICharacter>("Character");
		var redbeard = Make("Redbeard", character.transform);
		var skeleton = redbeard.AddComponent<SkeletonAnimation>();
		skeleton.skeletonDataAsset = Skeleton("Redbeard", "Idle", 1f);
		// The "weapon" slot is added under the "root" bone so that both attachers below find a
		// slot with that name.
		skeleton.skeletonDataAsset.GetSkeletonData(false).AddSlot("weapon", "root");
		var controller = redbeard.AddComponent<SpineAnimationController>();
		Set(redbeard.AddComponent<SpineSpriteAttacher>(), "slot", "weapon");
		var attacher = redbeard.AddComponent<SpriteAttacher>();
		attacher.slot = "weapon";
		// Attaching does not happen on Start; the sprite is attached only when code asks for it.
		attacher.attachOnStart = false;
		Set(character, "controller", controller);
		return character;
	}

	/// <summary>
	/// The asset holds one animation of the given length, in seconds, and is named after the
	/// skeleton.
	/// </summary>
	private static SkeletonDataAsset Skeleton(string name, string animation, float duration)
	{
		var asset = new SkeletonDataAsset { name = name };
		asset.GetSkeletonData(false).AddAnimation(animation, duration);
		return asset;
	}

	// The title world: the logo plays its intro once ("animation"), then Redbeard strikes a pose.
	private static GameObject BuildStartWorld()
	{
		var world = Make<UIStartWorld>("StartWorld");
		var logo = Make("Logo", world.transform);
		var skeleton = logo.AddComponent<SkeletonAnimation>();
		skeleton.skeletonDataAsset = Skeleton("Logo", "animation", 1.5f);
		// The animation name stored here must match the one added to the asset on the line above.
		Set(skeleton, "_animationName", "animation");
		var controller = logo.AddComponent<SpineAnimationController>();
		var attacher = logo.AddComponent<SpriteAttacher>();
		attacher.attachOnStart = false;
		// UIStartWorld.Awake takes Redbeard's parts from the scene's UICharacter; until then they point at the logo.
		Set(world, "logoAnimation", controller);
		Set(world, "redbeardAnimation", controller);
		Set(world, "redbeardAttacher", attacher);
		Set(world, "redbeardClips", new[] { "Idle" });
		return world.gameObject;
	}

	#endregion

	#region Map

	private static void BuildMap()
	{
		var root = Make<MapRoot>("Map");
		// For 3 worlds, the bounds come to size (32, 18 + 20 * 2) = (32, 58) with center (0, 20).
		// This spans the world centers from 0 to 40, plus 9 units above and below.
		var restrictions = Get<MapRestrictions>(root, "_restrictions");
		int worlds = DataStorage.Worlds.Count;
		Set(restrictions, "size", new Vector2(32f, 18f + WorldStep * (worlds - 1)));
		Set(restrictions, "center", new Vector2(0f, WorldStep * (worlds - 1) * 0.5f));

		var cameraObject = Make("MapCamera", root.transform);
		// The "MainCamera" tag is what makes Camera.main return this map camera.
		cameraObject.tag = "MainCamera";
		// A z of -10 places the camera in front of the z = 0 map objects it looks at.
		cameraObject.transform.localPosition = new Vector3(0f, 0f, -10f);
		var camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		var mapCamera = cameraObject.AddComponent<MapCamera>();
		Set(mapCamera, "root", root);
		Set(mapCamera, "myCamera", camera);
		Set(root, "_mapCamera", mapCamera);

		var animator = Make<MapAnimator>("Animator", root.transform);
		Set(animator, "root", root);
		Set(root, "_animator", animator);
		var icons = Make<MapPlayerIcons>("PlayerIcons", root.transform);
		Set(icons, "root", root);
		Set(icons, "iconPrefab", Prefab<MapPlayerIcon>("Player/FriendIcon"));
		Set(root, "_playerIcons", icons);

		// Each world gets a 32 by 20 region centered at (0, 20w), and its levels are placed inside
		// it with LevelPosition.
		for (int w = 0; w < worlds; w++)
		{
			var data = DataStorage.Worlds.GetAt(w);
			var world = Make<MapWorld>("World" + w, root.transform);
			Set(world, "_worldId", data.Id);
			Set(world, "_center", new Vector2(0f, WorldStep * w));
			Set(world, "_size", new Vector2(32f, WorldStep));
			var island = Make<MapIsland>("Island", world.transform);
			for (int l = 0; l < data.Count; l++)
			{
				var info = data.GetAt(l);
				// Object names count from 1 ("Level1"), while positions use the 0-based index l.
				var level = Make<MapLevel>("Level" + (l + 1), island.transform);
				level.transform.position = LevelPosition(w, l);
				level.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
				Set(level, "_worldId", data.Id);
				Set(level, "_levelId", info.Id);
				var text = Make<TextMesh>("text", level.transform);
				// The level marker shows the absolute level number, not the index within the
				// world.
				text.text = info.GetAbsoluteLevelNumber().ToString();
				Set(level, "text", text);
			}
		}

		// The daily treasure chest, hidden at one spot per world until it is due.
		var treasure = Make<MapDailyTreasure>("DailyTreasure", root.transform);
		var chest = Make<MapChest>("Chest", treasure.transform);
		chest.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
		Set(treasure, "chest", chest);
		var spots = Make("Positions", treasure.transform);
		for (int w = 0; w < worlds; w++)
		{
			var spot = Make<MapChestPosition>("World" + w, spots.transform);
			// The chest spot for world w sits at (12, 20w - 5), so world 2's spot is at (12, 35).
			spot.transform.position = new Vector2(12f, WorldStep * w - 5f);
			Set(spot, "_world", DataStorage.Worlds.GetAt(w).Id);
		}
		Set(treasure, "rootPositions", spots.transform);
		Set(treasure, "pirateFirstTime", "NPC_TREASURE_FIRST");
		Set(treasure, "pirateTextKeys", new[] { "NPC_TREASURE_W1", "NPC_TREASURE_W2", "NPC_TREASURE_W3" });
		Set(treasure, "pirateTomorrowKey", "NPC_TREASURE_TOMORROW");
	}

	#endregion

	#region Building blocks (UI)

	private static T Form<T>(Transform canvas, bool visible, bool closable = false) where T : UIForm
	{
		// The object is named after its type; Find<T> in MetaMain depends on this name to locate
		// the form. With two forms of one type, both would share the name.
		var form = Make<T>(typeof(T).Name, canvas);
		Set(form, "_isVisible", visible);
		Set(form, "_isClosable", closable);
		return form;
	}

	// A text; with a key, a UILocalizedText shows the current language's string for it.
	private static Text Label(string name, Transform parent, string text, string key = null)
	{
		var label = Make<Text>(name, parent);
		label.text = text;
		if (key != null)
		{
			var localized = label.gameObject.AddComponent<UILocalizedText>();
			Set(localized, "_text", label);
			Set(localized, "_key", key);
			// The key doubles as the fallback text.
			Set(localized, "_fallback", key);
		}
		return label;
	}

	/// <summary>
	/// Every button gets a "Text" child, localized only when a key is given. Callers reach that
	/// child with GetComponentInChildren&lt;Text&gt;() or Find("Text").
	/// </summary>
	private static T Button<T>(string name, Transform parent, string key) where T : Component
	{
		var button = Make<T>(name, parent);
		Label("Text", button.transform, "", key);
		return button;
	}

	#endregion

	// The currency and energy bar (UIFormBase) with its two buttons and their counters. A bar over the forms, not one
	// of them: forms that wait until nothing is shown after theirs (IsRenderedAfter) look past it.
	private static UIFormBase CurrencyBar(Transform root)
	{
		var bar = Form<UIFormBase>(root, false);
		Set(bar, "_ignoreOrderLookup", true);
		var currency = Button<UIButtonBehaviour>("CurrencyButton", bar.transform, null);
		Set(bar, "currencyButton", currency);
		Set(bar, "currencySoftText", currency.GetComponentInChildren<Text>());
		var energy = Button<UIButtonBehaviour>("EnergyButton", bar.transform, null);
		Set(bar, "energyButton", energy);
		Set(bar, "energyAmountText", energy.GetComponentInChildren<Text>());
		return bar;
	}

	// The bar's energy button moves onto this form (UIFormBase.Start), which shows and hides with the bar.
	private static void EnergyBar(UIFormBase bar, Transform root)
	{
		// This is a plain UIForm, hidden at first and, like the bar, excluded from the order
		// lookup.
		var energyBar = Make<UIForm>("EnergyBar", root);
		Set(energyBar, "_isVisible", false);
		Set(energyBar, "_ignoreOrderLookup", true);
		Set(bar, "repositionForm", energyBar);
		Set(bar, "repositionRect", energyBar.transform);
	}
}
