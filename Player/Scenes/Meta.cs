/*
 * Fills in the meta-game parts of the scenes: narrator and audio prefabs, notifications, tutorials
 * and music on the first scene, the map's settings, achievements, daily reward, gift, rate-my-app
 * and narrator forms, and each level's tutorials, cutscene and tutorial UI. MetaMain and
 * MetaGameUI locate existing objects with Find or Transform.Find by name, and Form names each form
 * after its type, so these methods must run after the objects they complete exist. Fields are
 * filled by name with Set, and small helpers (Notification, CCClip, ChestContent) create plain
 * data objects. The tutorial ids set in MetaGame (0 for drawing, 1 for runes) match the
 * TutorialText ids in MetaGameUI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The meta game's parts of the scenes: achievements, daily reward, treasure chest, settings, rate-my-app,
// local notifications, the energy UI tutorials and the narrators.
public static partial class Scenes
{
	static void RegisterMeta()
	{
		// There are six narrator prefab paths, "UI/Narrators/Default" through
		// "UI/Narrators/Marie", and each lambda builds the narrator for its own name.
		string[] narrators = { "Default", "Neutral", "Tutorial", "Quest", "DailyTreasure", "Marie" };
		foreach (var name in narrators)
		{
			string n = name;
			Host.RegisterPrefab("UI/Narrators/" + n, () => BuildNarrator(n));
		}
		Host.RegisterPrefab("Audio/CutsceneAudio", () => Make<AudioController>("CutsceneAudio").gameObject);
	}

	// The first scene's long-lived parts: notification texts and ids, the energy tutorials, the music.
	static void MetaStart(Transform game)
	{
		// game must have a direct child named "LocalNotificationManager"; otherwise Find returns
		// null and GetComponent throws.
		var notifications = game.Find("LocalNotificationManager").GetComponent<LocalNotificationManager>();
		// The energy notification uses id 1 and the daily reward notification id 2, so the two
		// never share an id.
		Set(notifications, "energyNotification", Notification<EnergyNotification>(1, "NOTIF_ENERGY_TITLE", "NOTIF_ENERGY_TEXT"));
		Set(notifications, "_dailyRewardNotification", Notification<DailyNotification>(2, "NOTIF_DAILY_TITLE", "NOTIF_DAILY_TEXT"));
		Set(notifications, "showDelay", 2f);

		var tutorials = game.Find("UITutorialManager");
		var energyLong = Make<UITutorialLongEnergy>("EnergyLong", tutorials);
		Set(energyLong, "_name", "EnergyLong");
		var energyShort = Make<UITutorialShortEnergy>("EnergyShort", tutorials);
		Set(energyShort, "_name", "EnergyShort");
		// The tutorial manager's list holds the long energy tutorial first, then the short one.
		Set(tutorials.GetComponent<UITutorialManager>(), "tutorials", new UITutorial[] { energyLong, energyShort });

		// The music controller sits under the UIAudioController object and is then handed to that
		// object's UIAudioController component.
		var music = Make<MultiStageMusicController>("Music", game.Find("UIAudioController"));
		Set(music, "_loopClip", EAudioClip.Music_InGame);
		Set(music, "_endClip", EAudioClip.WinALife);
		Set(game.Find("UIAudioController").GetComponent<UIAudioController>(), "_multiStageMusicController", music);
	}

	/// <summary>
	/// The new() constraint lets this create the notification directly; the title and text
	/// arguments are stored as the title and subtitle keys, and _shouldSet is set to true.
	/// </summary>
	static T Notification<T>(int id, string title, string text) where T : LocalNotificationElement, new()
	{
		var n = new T();
		Set(n, "_id", id);
		Set(n, "_title", title);
		Set(n, "_subTitle", text);
		Set(n, "_shouldSet", true);
		return n;
	}

	// The map's meta forms, on the Main scene's canvas.
	static void MetaMain(Transform root)
	{
		Find<UIFormSettings>(root, BuildSettings);
		Find<UIFormAchievements>(root, BuildAchievements);
		Find<UIFormDailyReward>(root, BuildDailyReward);
		Find<UIFormGift>(root, BuildGift);
		Find<UIFormRateMyApp>(root, BuildRateMyApp);
		// The narrator's tap button has a null key, so its text stays unlocalized and empty.
		Find<UIFormNarrator>(root, n => Set(n, "button", Button<UIButton>("Tap", n.transform, null)));
		BuildAchievementNotification(root);
	}

	static void Find<T>(Transform root, Action<T> build) where T : Component
	{
		// Transform.Find looks up a child by name, and Form names each child after its type. If
		// the child is missing, Find returns null and the GetComponent call throws.
		build(root.Find(typeof(T).Name).GetComponent<T>());
	}

	#region Forms

	static void BuildSettings(UIFormSettings settings)
	{
		var t = settings.transform;
		Label("Title", t, "", "LABEL_SETTINGS");
		Set(settings, "sliderMusic", Slider("Music", t, "LABEL_MUSIC"));
		Set(settings, "sliderSfx", Slider("Sfx", t, "LABEL_SFX"));
		Set(settings, "notificationToggle", Button<Toggle>("Notifications", t, "LABEL_NOTIFICATIONS"));
		Label("Language", t, "", "LABEL_LANGUAGE");
		var previous = Button<UIButtonBehaviour>("PreviousLanguage", t, null);
		// The arrow glyph is written straight into the Text because the button was made without a
		// key, so no localization replaces it.
		previous.GetComponentInChildren<Text>().text = "<";
		Set(settings, "previousLanguageButton", previous);
		var next = Button<UIButtonBehaviour>("NextLanguage", t, null);
		next.GetComponentInChildren<Text>().text = ">";
		Set(settings, "nextLanguageButton", next);
		Set(settings, "buttonBack", Button<UIButton>("Back", t, "BTN_CLOSE"));
	}

	// A slider 200 pixels wide: dragging it by its width moves it from 0 to 1.
	static UISlider Slider(string name, Transform parent, string key)
	{
		var slider = Button<UISlider>(name, parent, key);
		((RectTransform)slider.transform).sizeDelta = new Vector2(200f, 40f);
		return slider;
	}

	static void BuildAchievements(UIFormAchievements form)
	{
		var t = form.transform;
		Label("Title", t, "", "LABEL_ACHIEVEMENTS");
		var scroll = Make<UIHorizontalScrollRect>("Scroll", t);
		((RectTransform)scroll.transform).sizeDelta = new Vector2(1280f, 500f);
		var content = Make<RectTransform>("Content", scroll.transform);
		scroll.content = content;
		Set(form, "contentScrollRect", scroll);
		Set(form, "contentTransform", content);
		Set(form, "buttonBack", Button<UIButton>("Back", t, "BTN_CLOSE"));
		Set(form, "canvasGroup", form.gameObject.AddComponent<CanvasGroup>());
		// The list takes input once the form has slid in.
		var slide = form.gameObject.AddComponent<UIScaleModifier>();
		Set(slide, "_duration", 0.3f);
		Set(form, "_showModifiers", new[] { new UIForm.VModifier { modifier = slide } });
	}

	// One achievement of the list: its name, description, progress, reward and claim button.
	static GameObject BuildAchievementEntry()
	{
		var a = new GameObject("Achievement", typeof(RectTransform), typeof(UIAchievement));
		// In a layout, each entry is at least 200 wide.
		a.AddComponent<LayoutElement>().minWidth = 200f;
		var entry = a.GetComponent<UIAchievement>();
		var t = a.transform;
		Set(entry, "titleText", Label("Title", t, ""));
		Set(entry, "descriptionText", Label("Description", t, ""));
		var progress = Make("Progress", t);
		Set(entry, "progressObj", progress);
		Set(entry, "progressText", Label("Text", progress.transform, ""));
		var reward = Make("Reward", t);
		Set(entry, "rewardObj", reward);
		Set(entry, "rewardText", Label("Coins", reward.transform, ""));
		var buttons = Make("Buttons", t);
		Set(entry, "buttonsObj", buttons);
		var claim = Button<UIButtonBehaviour>("Claim", buttons.transform, "LABEL_CLAIM");
		Set(entry, "claimObj", claim.gameObject);
		Set(entry, "claimButton", claim);
		// The claim button's label is the "Text" child that Button created.
		Set(entry, "claimButtonTextObj", claim.transform.Find("Text").gameObject);
		Set(entry, "completedObj", Label("Completed", t, "", "LABEL_MAX").gameObject);
		var stars = new Image[3];
		var grey = new Image[3];
		var starAnimations = new UIScaleModifier[3];
		var particles = new ParticleSystem[3];
		// Each of the three stars gets a colored image, a separate grey image, a scale animation
		// and a particle system on the colored star. The grey stars have no animations, so
		// starGrayscaleAnimations is empty.
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i] = Make<Image>("Star" + i, t);
			grey[i] = Make<Image>("GreyStar" + i, t);
			starAnimations[i] = stars[i].gameObject.AddComponent<UIScaleModifier>();
			particles[i] = stars[i].gameObject.AddComponent<ParticleSystem>();
		}
		Set(entry, "starImages", stars);
		Set(entry, "starImagesGrayscale", grey);
		Set(entry, "starAnimations", starAnimations);
		Set(entry, "starParticles", particles);
		Set(entry, "starGrayscaleAnimations", new UIScaleModifier[0]);
		Set(entry, "claimAfterDelay", 0.5f);
		return a;
	}

	// The pop-up shown when an achievement is completed: its name and description slide in.
	static void BuildAchievementNotification(Transform root)
	{
		// Unlike most forms built in these files, this pop-up starts visible, and it is excluded
		// from the order lookup. Both MetaMain and MetaGameUI build one under their own root.
		var form = Form<UIFormAchievementNotification>(root, true);
		Set(form, "_ignoreOrderLookup", true);
		Set(form, "titleText", Label("Title", form.transform, ""));
		Set(form, "descriptionText", Label("Description", form.transform, ""));
		var slide = form.gameObject.AddComponent<UIScaleModifier>();
		// The pop-up's single animation is a scale modifier lasting 2 seconds.
		Set(slide, "_duration", 2f);
		Set(form, "animations", new UIModifier[] { slide });
	}

	static void BuildDailyReward(UIFormDailyReward form)
	{
		var t = form.transform;
		Label("Title", t, "", "LABEL_DAILY_REWARD");
		// The DailyReward object goes under the form's parent, not under the form itself.
		var reward = Make<DailyReward>("DailyReward", t.parent);
		Set(reward, "todayNarratorTextKey", "NPC_DAILY_TODAY");
		Set(form, "reward", reward);
		// There is one element per entry in the configured daily content. With 7 entries, Day1
		// through Day7 are created.
		int days = DataStorage.Configuration.DailyContent.Length;
		var elements = new UIDailyElement[days];
		var positions = new RectTransform[days];
		for (int i = 0; i < days; i++)
		{
			var e = elements[i] = Make<UIDailyElement>("Day" + (i + 1), t);
			var et = e.transform;
			Set(e, "_dayText", Label("Day", et, ""));
			Set(e, "_softCurrencyText", Label("Coins", et, ""));
			Set(e, "_energyText", Label("Energy", et, ""));
			Set(e, "_consumableText", Label("Runes", et, ""));
			Set(e, "_closedObj", Label("Closed", et, "closed").gameObject);
			Set(e, "_openObj", Label("Open", et, "open").gameObject);
			Set(e, "_highlightObj", Label("Today", et, "today").gameObject);
			Set(e, "_inactiveObj", Make("Past", et));
			positions[i] = (RectTransform)et;
			// Elements are spaced 150 apart: day 1 sits at x = 0 and day 4 at x = 450. Their
			// transforms also serve as the claim button's positions, one per day.
			positions[i].anchoredPosition = new Vector2(150f * i, 0f);
		}
		Set(form, "elements", elements);
		Set(form, "claimButtonPositions", positions);
		// Below the claim button, a "Timer" child holds separate hour, minute and second labels.
		var claim = Button<UIButtonBehaviour>("Claim", t, "LABEL_CLAIM");
		Set(form, "claimButton", claim);
		Set(form, "claimButtonText", claim.GetComponentInChildren<Text>());
		var timer = Make("Timer", claim.transform);
		Set(form, "claimTimeObj", timer);
		Set(form, "claimTimeHourText", Label("Hours", timer.transform, ""));
		Set(form, "claimTimeMinuteText", Label("Minutes", timer.transform, ""));
		Set(form, "claimTimeSecondText", Label("Seconds", timer.transform, ""));
		Set(form, "claimButtonMoveDuration", 0.5f);
		Set(form, "closeButton", Button<UIButton>("Close", t, "BTN_CLOSE"));
	}

	// The treasure's reward chest: tap it to open (coins, or a rune with its name), tap again to close.
	static void BuildGift(UIFormGift form)
	{
		var button = Make<UIButton>("Chest", form.transform);
		Set(form, "chestButton", button);
		Set(form, "chestPingPong", button.gameObject.AddComponent<UIPingPongModifier>());
		var chest = Make<UIChest>("Content", form.transform);
		var texts = Make("Texts", chest.transform);
		Set(chest, "textRootObj", texts);
		Set(chest, "textModifiers", new UIModifier[0]);
		Set(chest, "contentSoft", ChestContent("Coins", texts.transform, -1, "COINS"));
		Set(chest, "contentHard", ChestContent("Gems", texts.transform, -1, "GEMS"));
		Set(chest, "contentEnergy", ChestContent("Energy", texts.transform, -1, "ENERGY"));
		// UIChest.Content is a non-public nested type, so the rune array is created by reflection
		// with that element type, one slot per consumable. If the type is not found,
		// CreateInstance throws.
		var runes = Array.CreateInstance(typeof(UIChest).GetNestedType("Content", System.Reflection.BindingFlags.NonPublic), DataStorage.Consumables.Count);
		for (int i = 0; i < runes.Length; i++)
		{
			int id = DataStorage.Consumables.GetAt(i).Id;
			// Each rune entry carries its consumable id and an empty key, while coins, gems and
			// energy use id -1 with a text key.
			runes.SetValue(ChestContent("Rune" + id, texts.transform, id, ""), i);
		}
		Set(chest, "contentConsumables", runes);
		Set(chest, "closedObjs", new[] { Label("Closed", button.transform, "closed chest").gameObject });
		Set(chest, "openObjs", new[] { Label("Open", button.transform, "open chest").gameObject });
		Set(form, "chest", chest);
		Set(form, "hideTime", 3f);
	}

	static object ChestContent(string name, Transform parent, int id, string key)
	{
		var text = Label(name, parent, "");
		// Passing true lets Activator use the type's non-public parameterless constructor.
		var content = Activator.CreateInstance(typeof(UIChest).GetNestedType("Content", System.Reflection.BindingFlags.NonPublic), true);
		Set(content, "text", text);
		Set(content, "outline", text.gameObject.AddComponent<Outline>());
		Set(content, "content", text.gameObject);
		Set(content, "id", id);
		Set(content, "key", key);
		return content;
	}

	static void BuildRateMyApp(UIFormRateMyApp form)
	{
		// The form has two content groups: "Rate", with yes, no and later buttons, and "Why", with
		// the email and close buttons.
		var rate = Make("Rate", form.transform);
		Set(form, "contentRateObj", rate);
		Label("Title", rate.transform, "", "RATE_TITLE");
		Label("Message", rate.transform, "", "RATE_MESSAGE");
		Set(form, "buttonRateYes", Button<UIButtonBehaviour>("Yes", rate.transform, "BTN_YES"));
		Set(form, "buttonRateNo", Button<UIButtonBehaviour>("No", rate.transform, "BTN_NO"));
		Set(form, "buttonRateAskLater", Button<UIButtonBehaviour>("Later", rate.transform, "BTN_LATER"));
		var why = Make("Why", form.transform);
		Set(form, "contentWhyObj", why);
		Label("Subject", why.transform, "", "RATE_EMAIL_SUBJECT");
		Set(form, "buttonWhyEmail", Button<UIButtonBehaviour>("Email", why.transform, "RATE_EMAIL_SUBJECT"));
		var close = Button<UIButton>("Close", why.transform, "BTN_CLOSE");
		Set(form, "buttonWhyClose", close);
		Set(form, "buttonWhyAnimation", close.gameObject.AddComponent<UIScaleModifier>());
		Set(form, "reviewTitleKey", "RATE_TITLE");
		Set(form, "reviewMessageKey", "RATE_MESSAGE");
		Set(form, "emailToAddress", "feedback@redbeard.example");
		Set(form, "emailSubjectKey", "RATE_EMAIL_SUBJECT");
		Set(form, "emailTextKey", "RATE_EMAIL_TEXT");
	}

	// A narrator: the character slides in with its text and out again (the form waits for the slide to end).
	static GameObject BuildNarrator(string name)
	{
		// Each narrator is a plain RectTransform object with a Narrator, a "Text" label and a 0.3
		// second slide modifier.
		var go = new GameObject(name, typeof(RectTransform));
		var narrator = go.AddComponent<Narrator>();
		Set(narrator, "label", Label("Text", go.transform, ""));
		var slide = go.AddComponent<UIScaleModifier>();
		Set(slide, "_duration", 0.3f);
		Set(narrator, "modifiers", new UIModifier[] { slide });
		return go;
	}

	#endregion

	#region Level

	// The level's tutorial (level 1: draw to throw) and cutscene (level 2: Redbeard steps up, a Viking walks in).
	static void MetaGame(Transform level)
	{
		var tutorials = level.Find("Tutorial");
		var controller = tutorials.GetComponent<TutorialController>();
		// a unit walking past x = 9 starts the hand's demonstration
		var trigger = Make<BoxCollider2D>("Trigger", tutorials);
		trigger.transform.position = new Vector3(9f, 1f, 0f);
		trigger.isTrigger = true;
		trigger.size = new Vector2(1f, 30f);
		Set(controller, "trigger", trigger.gameObject.AddComponent<EventCollider2D>());
		var draw = Make<TutorialDraw>("Draw", tutorials);
		Set(draw, "_id", 0);
		// All of the hand demonstration's times are in seconds: it waits 0.5, presses for 0.2 and
		// moves for 1.5.
		Set(draw, "handStartDelay", 0.5f);
		Set(draw, "handStartPressTime", 0.2f);
		Set(draw, "handDuration", 1.5f);
		Set(draw, "drawStartDelay", 0.2f);
		Set(draw, "postDelayTime", 0.5f);
		Set(draw, "handPostRemoveTime", 0.5f);
		// from Redbeard along lane 3 (0.9 above his feet); the stroke's samples pass the axe's 30-unit throw distance on its last frame, so it flies then
		Set(draw, "drawPositions", new[] { new Vector3(0f, 0.9f, 0f), new Vector3(1.8f, 0.9f, 0f), new Vector3(28.7f, 0.9f, 0f) });
		// level 3: the Death rune's tutorial (the rune that opens there): a rune drops, the tap points at it, then at its orb;
		// once the orb is used a second rune drops, and picking it up ends the tutorial
		var runes = Make<TutorialRunes>("Runes", tutorials);
		Set(runes, "_id", 1);
		Set(runes, "_hideContinue", true);
		Set(runes, "runeType", EDropType.DeathRune);
		Set(runes, "orbIdToPointTo", 2);
		Set(runes, "runeSpawnDelay", 0.5f);
		Set(runes, "tapShowDelay", 0.5f);
		Set(runes, "timeAfterRunePickUp", 0.5f);
		Set(runes, "secondRuneDelay", 1f);
		Set(runes, "slowTimeDelay", 0.5f);
		Set(runes, "originPosition", new Vector3(-2f, 2f, 0f));
		Set(runes, "targetPosition", new Vector3(-6f, -3f, 0f));
		Set(runes, "firstRunePickupOffset", new Vector3(0f, 1f, 0f));
		var tap = Make<TutorialTap>("Tap", tutorials);
		// The tap text and arrow are SpriteRenderer objects, and the tutorial stores their
		// transforms.
		Set(tap, "tapText", Make<SpriteRenderer>("Text", tap.transform).transform);
		Set(tap, "tapArrow", Make<SpriteRenderer>("Arrow", tap.transform).transform);
		Set(tap, "duration", 0.5f);
		Set(tap, "endpos", new Vector3(0f, 0.3f, 0f));
		// Both arrow scales are Vector3.one, so the arrow keeps its size between the two states.
		Set(tap, "arrowScaleDown", Vector3.one);
		Set(tap, "arrowScaleUp", Vector3.one);
		Set(controller, "tap", tap);

		var cutscenes = Make<CutsceneController>("Cutscene", level);
		var cutscene = Make<Cutscene>("Intro", cutscenes.transform);
		Set(cutscene, "_id", 0);
		// The intro lasts 3 seconds, with 0.5 seconds before it and 0.5 seconds after.
		Set(cutscene, "duration", 3f);
		Set(cutscene, "preDelay", 0.5f);
		Set(cutscene, "postDelayTime", 0.5f);
		Set(cutscene, "_showBars", true);
		// the wave loader is not paused: nothing but a tutorial after the cutscene would restart it (CutsceneController.EndCutscene)
		Set(cutscene, "audioControllerAsset", 3);
		var hero = Make<CCPlayer>("Redbeard", cutscene.transform);
		// Redbeard starts 3 units left of HeroPosition, and his single walk covers an xLength of 3
		// over 1.5 seconds along a linear 0 to 1 curve, matching that offset.
		Set(hero, "startPosition", (Vector2)HeroPosition + new Vector2(-3f, 0f));
		Set(hero, "clips", new[] { CCClip<CCPlayer.Clip>("Idle", 3f) });
		var walk = new CCPlayer.Movement();
		Set(walk, "_duration", 1.5f);
		Set(walk, "xLength", 3f);
		Set(walk, "xMovementCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
		Set(walk, "yLength", 0f);
		Set(hero, "movements", new[] { walk });
		var viking = Make<CCUnit>("Viking", cutscene.transform);
		Set(viking, "unitId", 1);
		// The Viking starts at x = 12, at Redbeard's height, and plays its walk cycle for the
		// cutscene's 3 seconds.
		Set(viking, "startPosition", new Vector2(12f, HeroPosition.y));
		Set(viking, "clips", new[] { CCClip<CCUnit.Clip>("WalkCycle", 3f) });
	}

	/// <summary>
	/// This creates a cutscene clip of either clip type and sets its clip name and duration.
	/// </summary>
	static T CCClip<T>(string clip, float duration) where T : new()
	{
		var c = new T();
		Set(c, "_clipName", clip);
		Set(c, "_duration", duration);
		return c;
	}

	// The level's UI parts: the tutorial's bars, texts and continue button, the narrators, the achievement pop-up.
	static void MetaGameUI(Transform root)
	{
		var narrator = root.Find("UIFormNarrator").GetComponent<UIFormNarrator>();
		Narrators(narrator);
		// Level UI must already contain children named "UIFormNarrator", "UIFormTutorial" and
		// "UIFormGame"; a missing one makes its lookup throw.
		var tutorial = root.Find("UIFormTutorial").GetComponent<UIFormTutorial>();
		var t = tutorial.transform;
		// the tutorial's own canvas: its continue button takes input while the game's UI is switched off
		tutorial.gameObject.AddComponent<Canvas>();
		tutorial.gameObject.AddComponent<GraphicRaycaster>();
		Set(tutorial, "narrator", narrator);
		Set(tutorial, "defaultText", "NPC_TUTORIAL_DEFAULT");
		// The bar animation uses a linear curve from (0, 0) to (1, 1).
		Set(tutorial, "barAnimationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
		Set(tutorial, "narratorDuration", 2f);
		var go = Button<UIButtonBehaviour>("Continue", t, "LABEL_GO");
		Set(tutorial, "continueButton", go);
		// The CanvasGroup is added to the continue button's own object, and the tutorial form
		// stores it as the continue group.
		Set(tutorial, "continueGroup", go.gameObject.AddComponent<CanvasGroup>());
		var text = Make<TutorialText>("Draw", t);
		// Id 0 pairs this text with the TutorialDraw built in MetaGame, and id 1 below pairs with
		// TutorialRunes.
		Set(text, "_id", 0);
		Set(text, "_narratorText", "NPC_TUTORIAL_DRAW");
		var runesText = Make<TutorialText>("Runes", t);
		Set(runesText, "_id", 1);
		Set(runesText, "_narratorText", "NPC_TUTORIAL_RUNES");
		// The game form slides out rather than vanishing at once: a cutscene hides it just before it sets up its objective signs.
		var game = root.Find("UIFormGame").GetComponent<UIForm>();
		var slide = game.gameObject.AddComponent<UIScaleModifier>();
		Set(slide, "_duration", 0.3f);
		Set(game, "_hideModifiers", new[] { new UIForm.VModifier { modifier = slide } });
		BuildAchievementNotification(root);
	}

	static void Narrators(UIFormNarrator narrator)
	{
		// These are the same six characters as in BuildMain (assetId 90 + i), plus the narrator's
		// unlocalized tap button.
		var characters = new UIFormNarrator.Character[6];
		for (int i = 0; i < characters.Length; i++) characters[i] = new UIFormNarrator.Character { key = (ENarrator)i, assetId = 90 + i };
		Set(narrator, "characters", characters);
		Set(narrator, "button", Button<UIButton>("Tap", narrator.transform, null));
	}

	#endregion
}
