/*
 * Builds the developer scenes in code and registers them with Host by name. Each builder makes
 * objects, adds components and fills their members by name through Set. Objects that components
 * copy from are usually made as inactive templates. The level editor reuses the Game scene and
 * points the Editor scene at the level whose id matches EditorLevelId. The Dev scene gathers many
 * independent test screens, each on its own canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityTest;

// The developer scenes: the level editor ("LevelEditor", the Game scene plus the statistics overlay), the dev level
// selection ("DevLevelSelection") and "Dev", the scene that holds the dev screens no code opens (played directly).
public static partial class Scenes
{
	// The level the editor scene loads (Data/Level/Level<id>), standing in for the level editor UI that is not in src/.
	public static int EditorLevelId;

	static partial void RegisterDev()
	{
		// Each scene name maps to the builder that makes that scene.
		Host.RegisterScene("LevelEditor", BuildLevelEditor);
		Host.RegisterScene("DevLevelSelection", BuildDevLevelSelection);
		Host.RegisterScene("Dev", BuildDev);
	}

	private static void BuildLevelEditor()
	{
		// The whole Game scene is built first. The managers and the editor's level selection are
		// added on top of it.
		BuildGame();
		StarterManagers();
		// Every world and level is searched. Each match is handed to the Editor scene, so with
		// duplicate ids the last one wins. If no level matches, nothing is set, and 0 is the
		// default id.
		for (int w = 0; w < DataStorage.Worlds.Count; w++)
			for (int l = 0; l < DataStorage.Worlds.GetAt(w).Count; l++)
				if (DataStorage.Worlds.GetAt(w).GetAt(l).LevelId == EditorLevelId)
					((EditorScene)MonoSingleton<SceneChanger>.Instance.GetScene(EScene.Editor)).Set(DataStorage.Worlds.GetAt(w).GetAt(l));

		// The statistics overlay gets its own canvas, holding its toggle button, the field root
		// and the log text.
		var canvas = Canvas("DevStatistics").transform;
		var stats = Make<DevGameSessionStatistics>("Statistics", canvas);
		Set(stats, "button", DevButton<UIButton>("StatisticsButton", canvas, "Statistics"));
		var root = Make("Fields", canvas);
		Set(stats, "rootObj", root);
		Set(stats, "debugText", DevText("Log", canvas, ""));
		// There are 15 titles, and each becomes a field named Field0 to Field14 with Title and
		// Value texts, in this order.
		string[] titles = { "Level", "Description", "Wave index", "Wave id", "Wave", "Elements", "Travel distance", "Throws",
			"Longshots", "Total longshots", "Fewest killed", "Most killed", "Total killed", "Session time", "Unscaled time" };
		var fields = new UILabelField[titles.Length];
		for (int i = 0; i < titles.Length; i++)
		{
			fields[i] = Make<UILabelField>("Field" + i, root.transform);
			Set(fields[i], "titleText", DevText("Title", fields[i].transform, titles[i]));
			Set(fields[i], "valueText", DevText("Value", fields[i].transform, ""));
		}
		Set(stats, "fields", fields);
	}

	// A world template (title, level container) and a level button template, cloned per world and level of the data.
	private static void BuildDevLevelSelection()
	{
		// This scene can be played without the Start scene, so it makes those managers itself.
		StarterManagers();
		var content = Make("Content", Canvas("DevLevelSelection").transform).transform;
		var select = content.gameObject.AddComponent<DevLevelSelection>();
		var world = Make("World", content);
		DevText("Title", world.transform, "World");
		// The world template has a Title text and an empty Container child.
		Make("Container", world.transform);
		Set(select, "worldPrefab", world);
		Set(select, "levelPrefab", DevButton<UIButton>("Level", content, "Level").gameObject);
		Set(select, "contentTransform", content);
	}

	private static void BuildDev()
	{
		// Unlike the other dev scenes, this one does not call StarterManagers.
		Make<AdsManager>("AdsManager");
		Make<PostLoader>("PostLoader");
		var capture = Make<ScreenCapture>("ScreenCapture");
		// Resolution is a non-public type nested in ScreenCapture, so its array is built through
		// reflection with the element type the field needs. Each row of sizes gives width, height
		// and factor, for example 1024, 768 and 2.
		var resolution = typeof(ScreenCapture).GetNestedType("Resolution", System.Reflection.BindingFlags.NonPublic);
		var resolutions = Array.CreateInstance(resolution, 3);
		int[,] sizes = { { 1280, 720, 1 }, { 1920, 1080, 1 }, { 1024, 768, 2 } };
		for (int i = 0; i < 3; i++)
		{
			// All three members are set before SetValue. If Resolution is a struct, storing copies
			// the value, so later changes to r would not reach the array.
			object r = Activator.CreateInstance(resolution);
			Set(r, "width", sizes[i, 0]);
			Set(r, "height", sizes[i, 1]);
			Set(r, "factor", sizes[i, 2]);
			resolutions.SetValue(r, i);
		}
		Set(capture, "resolutions", resolutions);

		// Font and language coverage: a language template holding a font template holding a character template.
		var fontTest = Canvas("DevFontTest").AddComponent<DevFontTest>();
		var content = Make("Languages", fontTest.transform);
		content.AddComponent<VerticalLayoutGroup>();
		Set(fontTest, "contentTransform", content.transform);
		var language = Make<UIDevLanguage>("Language", content.transform);
		language.gameObject.AddComponent<LayoutElement>();
		// The language, font and char templates are all made inactive. Languages are stacked by a
		// vertical layout, and chars sit in a grid with constraintCount 10.
		language.gameObject.SetActive(false);
		Set(fontTest, "prefab", language);
		// A single Font made in code, named GameFont, is the only font listed.
		Set(fontTest, "fonts", new[] { new Font { name = "GameFont" } });
		Set(language, "title", DevText("Title", language.transform, ""));
		var fonts = Make("Fonts", language.transform);
		Set(language, "contentTransform", fonts.transform);
		var font = Make<UIDevLanguageFont>("Font", fonts.transform);
		font.gameObject.AddComponent<LayoutElement>();
		font.gameObject.SetActive(false);
		Set(language, "prefab", font);
		Set(font, "title", DevText("Title", font.transform, ""));
		var chars = Make("Chars", font.transform);
		chars.AddComponent<GridLayoutGroup>().constraintCount = 10;
		Set(font, "contentTransform", chars.transform);
		var ch = Make<UIDevLanguageChar>("Char", chars.transform);
		ch.gameObject.SetActive(false);
		Set(font, "prefab", ch);

		var osFont = Canvas("DevOSFont").AddComponent<DevOSFont>();
		Set(osFont, "button", DevButton<UIButton>("NextFont", osFont.transform, "Next OS font"));

		var comparer = Canvas("DevFontComparer").AddComponent<UIDevFontComparer>();
		Set(comparer, "compareButton", DevButton<Button>("Compare", comparer.transform, "Compare"));

		// The compression screen's row template holds a Format and a Supported text and is left
		// inactive.
		var compression = Canvas("DevCompression").AddComponent<DevCompressionSupported>();
		var formats = Make("Formats", compression.transform);
		Set(compression, "contentTransform", formats.transform);
		var row = Make("Row", formats.transform);
		DevText("Format", row.transform, "");
		DevText("Supported", row.transform, "");
		row.SetActive(false);
		Set(compression, "prefab", row);

		// The Heyzap test form is a UIForm: its canvas holds the UIManager it registers with.
		var ads = Canvas("DevAds");
		ads.AddComponent<UIManager>();
		var form = Make<UIFormAds>("UIFormAds", ads.transform);
		Set(form, "publisherId", "dev-publisher");
		Set(form, "showMediationButton", DevButton<Button>("ShowMediation", form.transform, "Show mediation test suite"));
		Set(form, "fetchInterstitialButton", DevButton<Button>("FetchInterstitial", form.transform, "Fetch interstitial"));
		Set(form, "showInterstitialButton", DevButton<Button>("ShowInterstitial", form.transform, "Show interstitial"));

		var video = Canvas("DevRewardVideo").AddComponent<DevRewardVideoButton>();
		// The reward video button uses the default ad placement.
		Set(video, "placement", Data.EAdPlacement.defaultPlacement);
		Set(video, "button", DevButton<Button>("ShowRewardVideo", video.transform, "Show reward video"));

		var services = Canvas("DevGameServices").AddComponent<DevGameServices>();
		// Each entry is "field:label". The object name is the field name without its 6-letter
		// "button" prefix, so "buttonUserLogin:Login" makes an object UserLogin labelled Login.
		foreach (var b in new[] { "buttonUserLogin:Login", "buttonUserLoginSilently:Login silently", "buttonUserLogout:Logout",
			"buttonUserInfo:Info", "buttonAchievementsGet:Get achievements", "buttonAchievementSet:Set achievement",
			"buttonAchievementShow:Show achievements", "buttonAchievementReset:Reset achievements" })
		{
			string[] p = b.Split(':');
			Set(services, p[0], DevButton<UIButton>(p[0].Substring(6), services.transform, p[1]));
		}

		// The equipment integration test: the hero's loader is the root that each turn empties; the hero draws its line.
		var line = Make<ContinuousLine>("Line");
		// The line's material uses the shader that Shader.Find returns for the name "Line".
		line.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Line"));
		line.gameObject.AddComponent<LineParticles>();
		var test = Make<ITEquipment>("ITEquipment");
		// The test object carries UnityTest's TestComponent next to ITEquipment.
		test.gameObject.AddComponent<TestComponent>();
		var hero = Make<PostPlayerObject>("Player", test.transform);
		// The hero starts as unit 0, and the test uses outfit 1.
		Set(hero, "_defaultUnitId", 0);
		Set(test, "postLoader", hero);
		Set(test, "rootTransform", hero.transform);
		Set(test, "equipmentType", EEquipmentType.Outfit);
		Set(test, "defaultOutfitId", 1);
	}

	// Scenes played without the Start scene hold the long-lived managers that Starter.Create would have made there.
	private static void StarterManagers()
	{
		// Each call instantiates a new copy of the loaded prefab, so calling this twice in one
		// scene would make duplicates.
		foreach (var path in new[] { "Player/Energy", "Player/Leaderboard", "Player/AchievementManager" })
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path));
	}

	private static Text DevText(string name, Transform parent, string text)
	{
		var t = Make<Text>(name, parent);
		t.text = text;
		return t;
	}

	private static T DevButton<T>(string name, Transform parent, string label) where T : Component
	{
		var b = Make<T>(name, parent);
		// A UIButton gets the Button on its own object as its "button". Other component types skip
		// this. Every dev button gets a child text named Label.
		if (b is UIButton) Set(b, "button", b.GetComponent<Button>());
		DevText("Label", b.transform, label);
		return b;
	}
}
