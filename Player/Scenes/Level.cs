/*
 * Assembles a level entirely in code and registers the builders with Host under scene names and
 * prefab paths. The "Game" scene builder makes the camera, the Level object with its loaders and
 * triggers, the hero, and the drop and effect pools. The "GameUI" builder makes one canvas of
 * forms and wires each to child widgets made on the spot. Prefab builders return fresh objects for
 * the paths that DropElement and other loads ask for. Components come from Make and have their
 * named fields filled by Set. Private nested inspector types are created by reflection in Nested
 * and Typed.
 */
using System;
using Spine;
using UnityEngine;
using UnityEngine.UI;

// A level: the "Game" scene (level loaders, hero, triggers, camera), the additive "GameUI" scene (the in-level forms)
// and the prefabs the data's AssetList names (units, weapons, outfits, powers, effects, drops, game modes, logo...).
public static partial class Scenes
{
	// World layout of a level: the hero stands left of the flowers, units come in from the right edge of the view.
	public static readonly Vector3 HeroPosition = new Vector3(-12.8f, -2.5f, 0f);
	/// <summary>
	/// FlowerX is 1.3 units right of the hero (-11.5 against -12.8), so the flower trigger sits
	/// just in front of him. CameraSize is the orthographic half-height, so with CameraY at -3 the
	/// view spans y from -10.5 to 4.5.
	/// </summary>
	public const float FlowerX = -11.5f, CameraSize = 7.5f, CameraY = -3f;

	static partial void RegisterGame()
	{
		Host.RegisterScene("Game", BuildGame);
		Host.RegisterScene("GameUI", BuildGameUI);
	}

	#region Game

	/// <summary>
	/// Builds the scene from the top down. Input, camera and power visuals come first. Next is the
	/// Level object: its loaders and triggers are children, and Game, statistics, Drops and Effects
	/// are components on it. The line object and MetaGame's parts come last.
	/// </summary>
	private static void BuildGame()
	{
		Make<CInput>("CInput");
		var cameraObject = Make("Main Camera");
		// The MainCamera tag is what Camera.main looks up.
		cameraObject.tag = "MainCamera";
		// At z -10 the camera stays in front of the z = 0 objects it renders.
		cameraObject.transform.position = new Vector3(0f, CameraY, -10f);
		var camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = CameraSize;
		BuildPowerParts(camera);

		// Each loader field points at a child of Level, so the loaders live and die with that
		// object.
		var level = Make<LevelController>("Level");
		var lt = level.transform;
		Set(level, "environment", Make<EnvironmentLoader>("Environment", lt));
		var waves = Make<WaveLoader>("Waves", lt);
		Set(level, "_wave", waves);
		Set(level, "post", Make<PostLoader>("Post", lt));
		Set(level, "_consumable", Make<ConsumableLoader>("Consumables", lt));
		// spawn, start and late-start line up on the right; WaveLoader.Start moves them to the screen's edge
		Set(waves, "spawnTransform", Make("Spawn", lt).transform);
		// Along x the order is spawn 14, start trigger 11, late-start trigger 10, flower trigger
		// -11.5 and hero -12.8. A unit coming in from the right therefore meets the start trigger
		// before the late-start one.
		Set(waves, "startTriggerTransform", Trigger("StartTrigger", lt, 11f).transform);
		Set(waves, "lateStartTriggerTransform", Trigger("LateStartTrigger", lt, 10f).transform);
		// Spawn is found again by name because no variable kept it. Its x of 14 puts it three
		// units right of the start trigger.
		lt.Find("Spawn").position = new Vector3(14f, 0f, 0f);
		// No field stores this trigger; only its name and LevelTrigger tag identify it.
		Trigger("FlowerTrigger", lt, FlowerX);

		// Game and its statistics sit on the Level object itself, next to LevelController.
		var game = level.gameObject.AddComponent<Game>();
		Set(game, "_statistics", level.gameObject.AddComponent<GameSessionStatistics>());
		Set(game, "allowRevive", true);

		var hero = Make<PostPlayerObject>("Player", lt);
		hero.transform.position = HeroPosition;
		Set(hero, "_defaultUnitId", 0);

		var drops = level.gameObject.AddComponent<Drops>();
		// Typed turns the object[] into an array of Drops' nested Element type. Each element gets
		// its own poolId, and each path is one that RegisterPrefabs gives a builder.
		Set(drops, "elements", Typed(typeof(Drops), new[] { DropElement(EDropType.SoftCurrency, "Drops/Coin", 100), DropElement(EDropType.Energy, "Drops/Energy", 101),
			DropElement(EDropType.LightningRune, "Drops/LightningRune", 102), DropElement(EDropType.IceRune, "Drops/IceRune", 103),
			DropElement(EDropType.DeathRune, "Drops/DeathRune", 104) }));
		var effects = level.gameObject.AddComponent<Effects>();
		// One element per effect type, with deathAssetId and poolId paired as given here.
		Set(effects, "elements", Typed(typeof(Effects), new[] { EffectElement(EEffectType.Fire, 50, 200), EffectElement(EEffectType.Ice, 51, 201),
			EffectElement(EEffectType.Lightning, 52, 202), EffectElement(EEffectType.DeathAxe, 53, 203), EffectElement(EEffectType.UnitPoof, 54, 204) }));
		Make<TutorialController>("Tutorial", lt);
		Make<PowerClouds>("PowerClouds", lt);

		var line = Make<ContinuousLine>("Line");
		// Shader.Find looks the shader up by name at run time, and the material is new for this
		// line alone.
		line.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Line"));
		line.gameObject.AddComponent<LineParticles>();
		MetaGame(lt);
	}

	// A level trigger: a tall trigger box tagged LevelTrigger, named as AiControls expects.
	private static GameObject Trigger(string name, Transform parent, float x)
	{
		var go = Make(name, parent);
		go.tag = "LevelTrigger";
		go.transform.position = new Vector3(x, 1f, 0f);
		// Only x varies between triggers. The box is 1 wide and 30 tall around y 1, so a unit
		// crossing that x overlaps it in any lane. isTrigger reports the overlap without blocking
		// the unit.
		var box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(1f, 30f);
		return go;
	}

	/// <summary>
	/// Builds a real array of the owner's non-public nested Element type, because the elements
	/// arrive as plain objects. Array.Copy unboxes or casts each one and throws
	/// InvalidCastException if any is of another type. For example, five DropElement objects give a
	/// Drops.Element array of length 5.
	/// </summary>
	private static Array Typed(Type owner, object[] elements)
	{
		var array = Array.CreateInstance(owner.GetNestedType("Element", System.Reflection.BindingFlags.NonPublic), elements.Length);
		Array.Copy(elements, array, elements.Length);
		return array;
	}

	private static object DropElement(EDropType type, string path, int poolId)
	{
		// Resources.Load runs now, while the scene is built, and returns null when nothing is
		// found at path. Every drop shares a preloadCount of 8.
		return Element(typeof(Drops), ("type", type), ("prefab", Resources.Load<GameObject>(path)), ("preloadCount", 8), ("poolId", poolId));
	}

	private static object EffectElement(EEffectType type, int assetId, int poolId)
	{
		// Every effect shares a preloadCount of 4 and a unitDeathDelay of 0.5. Only the type, the
		// asset id and the pool id differ.
		return Element(typeof(Effects), ("type", type), ("deathAssetId", assetId), ("preloadCount", 4), ("unitDeathDelay", 0.5f), ("poolId", poolId));
	}

	private static object Element(Type owner, params (string field, object value)[] values) { return Nested(owner, "Element", values); }

	// An inspector value of a private nested type (struct or [Serializable] class).
	private static object Nested(Type owner, string name, params (string field, object value)[] values)
	{
		// GetNestedType with only NonPublic finds non-public nested types. A public one comes back
		// null, and CreateInstance then throws ArgumentNullException.
		var type = owner.GetNestedType(name, System.Reflection.BindingFlags.NonPublic);
		// Passing true allows a non-public parameterless constructor, and a struct comes back as a
		// boxed default. e stays typed as object, so each Set works on the same box that is
		// returned.
		object e = Activator.CreateInstance(type, true);
		foreach (var v in values) Set(e, v.field, v.value);
		return e;
	}

	#endregion

	#region GameUI

	/// <summary>
	/// Builds one canvas holding the in-level forms: the game HUD with its score modifier,
	/// objective sign and orbs, then pause, end game with its claim and highscore pages, revive,
	/// floating numbers and countdown. The smaller forms follow, then the shared currency, energy,
	/// shop, confirmation and wait forms.
	/// </summary>
	private static void BuildGameUI()
	{
		var ui = Canvas("GameUI");
		ui.AddComponent<UIManager>();
		var root = ui.transform;

		var game = Form<UIFormGame>(root, true, true);
		Set(game, "backButton", Button<UIButtonBehaviour>("BackButton", game.transform, null));
		var points = Label("Points", game.transform, "0");
		Set(game, "pointText", points);
		var effect = Label("PointsEffect", game.transform, "");
		effect.gameObject.AddComponent<UITextColorModifier>();
		var extra = Label("AdditionalPoints", game.transform, "");
		// The same four-colour array object is passed as both colors and outlineColors, so fill
		// and outline share each step's colour.
		var colors = new[] { Color.white, Color.yellow, new Color(1f, 0.5f, 0f), Color.red };
		// The points label, the empty PointsEffect label and the AdditionalPoints label go into
		// one UIScoreModifier. The outline, colour and scale modifiers all sit on that last label.
		Set(game, "scoreModifier", Nested(typeof(UIFormGame), "UIScoreModifier", ("colors", colors), ("outlineColors", colors), ("pointsObject", points),
			("original", effect), ("rootObject", game.transform), ("additionalPointsText", extra), ("additionalOutline", extra.gameObject.AddComponent<Outline>()),
			("showModifier", extra.gameObject.AddComponent<UITextColorModifier>()), ("addPointsModifier", extra.gameObject.AddComponent<UIScaleModifier>())));
		// The sign is built inactive under the game form and handed over as the handler's prefab.
		Set(game, "objectiveHandler", Nested(typeof(UIFormGame), "UIObjectiveHandler", ("prefab", ObjectiveSign(game.transform)), ("rootObject", game.transform),
			("cogRotationModifier", Make<UIRotationModifier>("Cog", game.transform))));
		BuildOrbs(game);

		var pause = Form<UIFormPause>(root, false, true);
		var pt = pause.transform;
		Set(pause, "levelNumber", Label("LevelNumber", pt, ""));
		Set(pause, "levelName", Label("LevelName", pt, ""));
		Set(pause, "pauseHomeButton", Button<UIButtonBehaviour>("Home", pt, "BTN_HOME"));
		Set(pause, "pauseReplayButton", EnergyButton("Replay", pt, "BTN_REPLAY"));
		Set(pause, "pauseResumeButton", Button<UIButtonBehaviour>("Resume", pt, "BTN_RESUME"));
		Set(pause, "currentObjectives", LargeObjectives(pt));
		Set(pause, "unitPrefab", UnitIcon(pt));
		SocialRow(pause, "leaderboardContent", "facebookButton", "inviteButton");

		var endGame = Form<UIFormEndGame>(root, false, true);
		var claim = Make<UISubClaimReward>("ClaimReward", endGame.transform);
		Set(claim, "group", claim.gameObject.AddComponent<CanvasGroup>());
		// Three claim rows, Objective0 to Objective2. Each gets a claim button, a localisation key
		// for each of its three states and its own chest.
		var claims = new UIObjectiveClaim[3];
		for (int i = 0; i < claims.Length; i++)
		{
			claims[i] = Make<UIObjectiveClaim>("Objective" + i, claim.transform);
			// An empty array rather than null, so the field always holds an array.
			Set(claims[i], "background", new Image[0]);
			Set(claims[i], "button", Button<UIButtonBehaviour>("Claim", claims[i].transform, null));
			Set(claims[i], "claimText", "LABEL_CLAIM");
			Set(claims[i], "claimedText", "LABEL_CLAIMED");
			Set(claims[i], "lockedText", "LABEL_LOCKED");
			Set(claims[i], "chest", Chest(claims[i].transform));
		}
		Set(claim, "objectives", claims);
		Set(claim, "duration", 0.25f);
		Set(claim, "timeBetweenObjectives", 0.1f);
		Set(endGame, "subClaimReward", claim);
		var high = Make<UISubHighscore>("Highscore", endGame.transform);
		Set(high, "textPoints", Label("Points", high.transform, ""));
		var starImages = new Image[3];
		// The sum i + 1 is computed before " stars" is appended. For i = 0 this makes an Image
		// "Stars1" with a child label "1 stars" showing "*"; for i = 2 it gives "Stars3", "3
		// stars" and "***". The assignment inside the call both stores the image and parents the
		// label to it.
		for (int i = 0; i < starImages.Length; i++) Label(i + 1 + " stars", (starImages[i] = Make<Image>("Stars" + (i + 1), high.transform)).transform, new string('*', i + 1));
		Set(high, "stars", starImages);
		var won = Make("Won", high.transform).transform;
		var lost = Make("Lost", high.transform).transform;
		// The Won and Lost groups each hold their own replay button, plus Next or Home.
		Set(high, "buttonsSuccessObj", won.gameObject);
		Set(high, "buttonsFailureObj", lost.gameObject);
		Set(high, "buttonSuccesReplay", EnergyButton("Replay", won, "BTN_REPLAY"));
		Set(high, "buttonSuccesNext", Button<UIButtonBehaviour>("Next", won, "BTN_NEXT"));
		Set(high, "buttonFailureHome", Button<UIButtonBehaviour>("Home", lost, "BTN_HOME"));
		Set(high, "buttonFailureReplay", EnergyButton("Replay", lost, "BTN_REPLAY"));
		SocialRow(high, "leaderboardContent", "facebookLoginButton", "facebookInviteButton");
		Set(endGame, "subHighscore", high);
		Set(endGame, "pageChangeDelay", 0.5f);

		var revive = Form<UIFormRevive>(root, false, true);
		Set(revive, "textCurrency", Label("Currency", revive.transform, ""));
		Set(revive, "textPrice", Label("Price", revive.transform, ""));
		Set(revive, "buttonPrice", Button<UIButton>("Revive", revive.transform, "BTN_REVIVE"));
		Set(revive, "buttonClose", Button<UIButton>("Close", revive.transform, "BTN_CLOSE"));

		var numbers = Form<UIFormNumbers>(root, true);
		var templates = Make("Templates", numbers.transform);
		// Templates is made inactive before its children, so every number template under it stays
		// hidden.
		templates.SetActive(false);
		// Count serves as a length, so each EType value below it gets exactly one element.
		var elements = new object[(int)UIFormNumbers.EType.Count];
		// The same reflection as Nested, done inline so the loop can SetValue each element into
		// the typed array.
		var numberType = typeof(UIFormNumbers).GetNestedType("Element", System.Reflection.BindingFlags.NonPublic);
		var elementArray = Array.CreateInstance(numberType, elements.Length);
		for (int i = 0; i < elements.Length; i++)
		{
			// Concatenating the enum uses its member name. For i = 0 the name is "Number" followed
			// by EType's first member.
			var number = Make<UINumber>("Number" + (UIFormNumbers.EType)i, templates.transform);
			Set(number, "text", Label("Text", number.transform, ""));
			object e = Activator.CreateInstance(numberType, true);
			Set(e, "prefab", number);
			// Each number type gets a count of 6 and its own template.
			Set(e, "count", 6);
			Set(e, "_type", (UIFormNumbers.EType)i);
			elementArray.SetValue(e, i);
		}
		Set(numbers, "elements", elementArray);

		var countdown = Form<UIFormCountdown>(root, false);
		Set(countdown, "label", Label("Label", countdown.transform, ""));
		Set(countdown, "overlay", Make<Image>("Overlay", countdown.transform));
		Set(countdown, "modifier", Make<UIScaleModifier>("Modifier", countdown.transform));

		Form<UIFormTap>(root, true);
		var notify = Form<UIFormObjectiveNotify>(root, true);
		// The two notifications differ only in _isPointNotification.
		Set(notify, "pointPrefab", Notification("PointNotification", notify.transform, true));
		Set(notify, "questPrefab", Notification("QuestNotification", notify.transform, false));
		BuildRuneShop(root);
		Form<UIFormNarrator>(root, false);
		Form<UIFormTutorial>(root, false);
		Form<UIFormGMTargets>(root, false);
		var dragUnit = Form<UIFormGMDragUnit>(root, false);
		// Two icons 100 apart at y 80: unit id 1 (Viking) at x 80 and id 2 (Brute) at x 180.
		Set(dragUnit, "_buttons", new[] { DraggableUnit(dragUnit.transform, 1, "Viking", 80f), DraggableUnit(dragUnit.transform, 2, "Brute", 180f) });

		EnergyBar(CurrencyBar(root), root);
		BuildShopEnergy(root);
		BuildShopIAP(root);
		BuildBuyConfirmation(root);
		BuildPleaseWait(root);
		MetaGameUI(root);
	}

	// The in-level objective sign: one axe decoration per objective index, each with the three modifiers it plays.
	private static UIObjective ObjectiveSign(Transform parent)
	{
		// Four axes, Axe0 to Axe3, each with Modifier0 to Modifier2, make twelve scale modifiers
		// in all. The sign is deactivated before it is returned, so the template itself stays
		// hidden.
		var sign = Make<UIObjective>("ObjectiveSign", parent);
		Set(sign, "objectiveText", Label("Text", sign.transform, ""));
		var axes = Make("Axes", sign.transform);
		for (int i = 0; i < 4; i++)
		{
			var axe = Make("Axe" + i, axes.transform);
			for (int m = 0; m < 3; m++) Make<UIScaleModifier>("Modifier" + m, axe.transform);
		}
		Set(sign, "axesRootObject", axes.transform);
		sign.gameObject.SetActive(false);
		return sign;
	}

	private static UIObjectiveNotification Notification(string name, Transform parent, bool points)
	{
		// An inactive template with its own Canvas and CanvasGroup, a UIButton, a text and four
		// stars. Each star's modifiers list is a one-element array holding the scale modifier on
		// that star.
		var go = Make(name, parent);
		go.AddComponent<CanvasGroup>();
		go.AddComponent<Canvas>();
		go.AddComponent<UIButton>();
		var n = go.AddComponent<UIObjectiveNotification>();
		Set(n, "_isPointNotification", points);
		Set(n, "text", Label("Text", go.transform, ""));
		var stars = new UIStarActivator[4];
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i] = Make<UIStarActivator>("Star" + i, go.transform);
			Set(stars[i], "modifiers", new UIModifier[] { stars[i].gameObject.AddComponent<UIScaleModifier>() });
		}
		Set(n, "stars", stars);
		go.SetActive(false);
		return n;
	}

	// A reward chest: the coin, gem and energy lines it shows.
	private static UIChest Chest(Transform parent)
	{
		var chest = Make<UIChest>("Chest", parent);
		// Each tuple pairs a Content field with its key, for example contentSoft with COINS. The
		// label is named after the field and carries its own Outline.
		foreach (var (field, key) in new[] { ("contentSoft", "COINS"), ("contentHard", "GEMS"), ("contentEnergy", "ENERGY") })
		{
			var text = Label(field, chest.transform, "");
			Set(chest, field, Nested(typeof(UIChest), "Content", ("text", text), ("outline", text.gameObject.AddComponent<Outline>()), ("key", key)));
		}
		Set(chest, "textModifiers", new UIModifier[0]);
		return chest;
	}

	private static UILargeObjective[] LargeObjectives(Transform parent)
	{
		var objectives = new UILargeObjective[3];
		for (int i = 0; i < objectives.Length; i++)
		{
			objectives[i] = Make<UILargeObjective>("Objective" + i, parent);
			Set(objectives[i], "text", Label("Text", objectives[i].transform, ""));
			Set(objectives[i], "toGreyscale", new Image[0]);
			Set(objectives[i], "toTint", new Image[0]);
		}
		return objectives;
	}

	private static RectTransform UnitIcon(Transform parent)
	{
		var unit = Make<RectTransform>("UnitPrefab", parent);
		unit.gameObject.AddComponent<Image>();
		var element = unit.gameObject.AddComponent<LayoutElement>();
		// Layouts size the icon at 64 by 64. The object is inactive because it is only a template.
		element.preferredWidth = element.preferredHeight = 64f;
		unit.gameObject.SetActive(false);
		return unit;
	}

	// A unit icon of the unit-drag mode, at the bottom left of the screen: its count, image and the group that greys it out.
	private static UIDraggableUnit DraggableUnit(Transform parent, int unitId, string name, float x)
	{
		var icon = Make<UIDraggableUnit>(name, parent);
		icon.transform.position = new Vector3(x, 80f, 0f);
		Set(icon, "_unitId", unitId);
		Set(icon, "labelCount", Label("Count", icon.transform, ""));
		Set(icon, "image", icon.gameObject.AddComponent<Image>());
		Set(icon, "group", icon.gameObject.AddComponent<CanvasGroup>());
		return icon;
	}

	private static UIButtonEnergy EnergyButton(string name, Transform parent, string key)
	{
		var button = Button<UIButtonEnergy>(name, parent, key);
		// This takes the first Text that GetComponentInChildren finds on the button or its active
		// children. Both animation lists start empty.
		Set(button, "withoutEnergyText", button.GetComponentInChildren<Text>());
		Set(button, "animateUsage", new UIModifier[0]);
		Set(button, "animateRefill", new UIModifier[0]);
		return button;
	}

	#endregion

	#region Prefabs

	/// <summary>
	/// Each path maps to a builder that returns a new GameObject. The three Drops paths are the
	/// ones DropElement loads.
	/// </summary>
	static partial void RegisterPrefabs()
	{
		Host.RegisterPrefab("Units/Redbeard", BuildHero);
		Host.RegisterPrefab("Units/Viking", () => BuildUnit("Viking", new Vector2(1f, 1.6f)));
		Host.RegisterPrefab("Units/Brute", () => BuildUnit("Brute", new Vector2(1.4f, 2f)));
		foreach (var name in new[] { "Axe", "GoldenAxe", "FriendAxe" })
		{
			// Each lambda captures its own n, so each path builds the weapon of its own name.
			string n = name;
			Host.RegisterPrefab("Equipment/" + n, () => BuildWeapon(n));
		}
		Host.RegisterPrefab("Equipment/OutfitSailor", () => Make<EIOutfit>("OutfitSailor").gameObject);
		Host.RegisterPrefab("Equipment/OutfitViking", () => Make<EIOutfit>("OutfitViking").gameObject);
		RegisterPowers();
		Host.RegisterPrefab("Effects/Fire", () => Make<Effect>("Fire").gameObject);
		Host.RegisterPrefab("Effects/UnitPoof", () => Make<EffectUnitPoof>("UnitPoof").gameObject);
		Host.RegisterPrefab("Drops/Coin", () => BuildDrop<DropItemSoftCurrency>("Coin", EDropType.SoftCurrency));
		Host.RegisterPrefab("Drops/Energy", () => BuildDrop<DropItemEnergy>("Energy", EDropType.Energy));
		// The rune drops get consumableId 0 for Lightning, 1 for Ice and 2 for Death. The coin and
		// energy drops keep BuildDrop's default.
		Host.RegisterPrefab("Drops/LightningRune", () => BuildDrop<DropItemCurrency>("LightningRune", EDropType.LightningRune, 0));
		Host.RegisterPrefab("Drops/IceRune", () => BuildDrop<DropItemCurrency>("IceRune", EDropType.IceRune, 1));
		Host.RegisterPrefab("Drops/DeathRune", () => BuildDrop<DropItemCurrency>("DeathRune", EDropType.DeathRune, 2));
		Host.RegisterPrefab("Modes/Targets", () => Make<GMCTargets>("Targets").gameObject);
		Host.RegisterPrefab("Modes/UnitDrag", BuildUnitDrag);
		Host.RegisterPrefab("UI/Logo", BuildLogo);
		Host.RegisterPrefab("Props/GroundAtlas", BuildGroundAtlas);
	}

	// The hero: a Spine skeleton with the hand slot the axe sits in, its clips, and a body to start a stroke on.
	private static GameObject BuildHero()
	{
		var root = Make("Redbeard");
		// Each tuple adds an animation with its duration in seconds. The clips below refer to
		// these names.
		var data = SkeletonWith(root, "Redbeard", ("Idle", 1f), ("IdleNoAxe", 1f), ("DrawStart", 0.25f), ("DrawIdle", 1f), ("Throw", 0.3f),
			("Catch", 0.3f), ("CatchAxe", 0.3f), ("Winner", 1f), ("Loser", 1f), ("WinnerLoop", 1f), ("LooserLoop", 1f));
		data.AddSlot("hand", "root");
		var animator = root.AddComponent<SpineAnimationController>();
		// Winner and Loser play once, then chain into their looping clips. The other entries loop
		// or play once as flagged.
		Set(animator, "clips", new[] { Clip("Idle", true), Clip("IdleNoAxe", true), Clip("DrawStart", false), Clip("DrawIdle", true),
			Clip("Throw", false), Clip("Catch", false), Clip("CatchAxe", false), Clip("Winner", false, "WinnerLoop"), Clip("Loser", false, "LooserLoop"),
			Clip("WinnerLoop", true), Clip("LooserLoop", true) });
		// The hero starts in Idle as soon as the controller wakes.
		Set(animator, "initialClipName", "Idle");
		Set(animator, "_playOnAwake", true);
		root.AddComponent<ZSorting>();
		var attacher = root.AddComponent<SpineSpriteAttacher>();
		// The attacher puts a 1x1 sprite named "Axe" into the "hand" slot added above.
		attacher.slot = "hand";
		attacher.sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
		attacher.sprite.name = "Axe";
		var slots = root.AddComponent<SpineSlotController>();
		// Both Weapon and ThrowableWeapon map to the same hand slot.
		Set(slots, "_slotNames", new[] { SlotName(EEquipmentType.Weapon, "hand"), SlotName(EEquipmentType.ThrowableWeapon, "hand") });
		root.AddComponent<AudioController>();
		Body(root.transform, new Vector2(1.6f, 4f));
		return root;
	}

	/// <summary>
	/// Viking and Brute differ only in name and body size, 1x1.6 against 1.4x2. Each walks on a
	/// loop and plays Death once.
	/// </summary>
	private static GameObject BuildUnit(string name, Vector2 size)
	{
		var root = Make(name);
		SkeletonWith(root, name, ("WalkCycle", 1f), ("Death", 0.5f));
		var animator = root.AddComponent<SpineAnimationController>();
		Set(animator, "clips", new[] { Clip("WalkCycle", true), Clip("Death", false) });
		root.AddComponent<ZSorting>();
		Body(root.transform, size);
		return root;
	}

	private static void Body(Transform parent, Vector2 size)
	{
		// The trigger box and its EventCollider2D sit on a child named Body, not on the skeleton
		// object.
		var body = Make("Body", parent);
		var box = body.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = size;
		body.AddComponent<EventCollider2D>();
	}

	private static GameObject BuildWeapon(string name)
	{
		var axe = Make(name);
		axe.tag = "Weapon";
		// Blank art named after the weapon: the shop puts the prefab's sprite on Redbeard, a throw on the flying axe.
		var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
		sprite.name = name;
		axe.AddComponent<SpriteRenderer>().sprite = sprite;
		// The radius matches the unit-drag weapon's 0.4.
		axe.AddComponent<CircleCollider2D>().radius = 0.4f;
		return axe;
	}

	// A trap: its required animator plays a Spine skeleton with the snap clip.
	// The unit-drag mode: the lane marker shown while a unit icon is dragged, and the fixed axe each dropped unit is
	// sent through (its collider off, so units walking by are not hit by it).
	private static GameObject BuildUnitDrag()
	{
		var mode = Make<GMCUnitDrag>("UnitDrag");
		Set(mode, "areaTransform", Make<SpriteRenderer>("Area", mode.transform).transform);
		var weapon = Make<EIThrowableWeapon>("Weapon", mode.transform);
		weapon.tag = "Weapon";
		var collider = weapon.gameObject.AddComponent<CircleCollider2D>();
		collider.radius = 0.4f;
		collider.enabled = false;
		Set(mode, "weapon", weapon);
		Set(mode, "weaponCollider", collider);
		return mode.gameObject;
	}

	/// <summary>
	/// consumableId defaults to -1 and is written only for a DropItemCurrency, a check made at run
	/// time because T is generic.
	/// </summary>
	private static GameObject BuildDrop<T>(string name, EDropType type, int consumableId = -1) where T : DropItem
	{
		var drop = Make(name);
		drop.layer = LayerMask.NameToLayer("InteractiveDrop");
		var collider = drop.AddComponent<CircleCollider2D>();
		collider.radius = 0.6f;
		var item = drop.AddComponent<T>();
		var graphics = Make<SpriteRenderer>("Graphics", drop.transform);
		var shadow = Make<SpriteRenderer>("Shadow", drop.transform);
		Set(item, "graphicsTransform", graphics.transform);
		Set(item, "graphicsSpriteRenderer", graphics);
		Set(item, "shadowTransform", shadow.transform);
		Set(item, "shadowSpriteRenderer", shadow);
		Set(item, "myCollider", collider);
		Set(item, "type", type);
		if (item is DropItemCurrency) Set(item, "consumableId", consumableId);
		Set(item, "useDisappear", true);
		// Every drop is set to disappear after 6 seconds.
		Set(item, "disappearLifeTime", 6f);
		// Both keys have zero tangents, so the scale eases from 1 to 0.5. At t = 0.5 it evaluates
		// to 0.75.
		if (item is DropItemAnimated) Set(item, "scaleCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f)));
		return drop;
	}

	// The shore's props: one ground sprite.
	private static GameObject BuildGroundAtlas()
	{
		var atlas = Make<PropAtlasBehaviour>("GroundAtlas");
		var ground = Make<SpriteRenderer>("Ground", atlas.transform);
		// The atlas has exactly one prefab, the Ground sprite.
		Set(atlas, "prefabs", new[] { ground.gameObject });
		return atlas.gameObject;
	}

	// The logo shown over the first level: its "Start" clip, then it slides away.
	private static GameObject BuildLogo()
	{
		var root = Make("Logo");
		var skeleton = Make("Skeleton", root.transform);
		SkeletonWith(skeleton, "Logo", ("Start", 1f));
		Set(skeleton.AddComponent<SpineAnimationController>(), "clips", new[] { Clip("Start", false) });
		// The slide moves to (0, 20) along a zero-tangent curve from 0 to 1, which gives 0.5
		// halfway through.
		var slide = skeleton.AddComponent<MapTranslateModifier>();
		Set(slide, "to", new Vector2(0f, 20f));
		Set(slide, "curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
		return root;
	}

	/// <summary>
	/// Creates an empty SkeletonDataAsset named after the object and adds each animation to its
	/// skeleton data. It then gives the object a SkeletonAnimation using that asset and returns the
	/// data so callers can add slots.
	/// </summary>
	private static SkeletonData SkeletonWith(GameObject go, string name, params (string name, float duration)[] animations)
	{
		var asset = new SkeletonDataAsset { name = name };
		var data = asset.GetSkeletonData(false);
		foreach (var a in animations) data.AddAnimation(a.name, a.duration);
		go.AddComponent<SkeletonAnimation>().skeletonDataAsset = asset;
		return data;
	}

	// An AnimationController clip: one track playing the named Spine animations in turn (the last one looping if asked).
	private static AnimationController.DynamicClip Clip(string key, bool loop, string then = null)
	{
		// When then is null there is one clip that loops per loop. Otherwise key plays without
		// looping and then loops, and loop is not read. For example, Clip("Winner", false,
		// "WinnerLoop") gives the track [Winner, WinnerLoop(looping)].
		var clips = then == null
			? new[] { new AnimationController.Clip { name = key, isLoopable = loop } }
			: new[] { new AnimationController.Clip { name = key }, new AnimationController.Clip { name = then, isLoopable = true } };
		return new AnimationController.DynamicClip { key = key, timeScale = 1f, tracks = new[] { new AnimationController.Track { clips = clips } } };
	}

	private static SpineSlotController.SlotName SlotName(EEquipmentType type, string slot)
	{
		return new SpineSlotController.SlotName { type = type, slot = slot };
	}

	#endregion
}
