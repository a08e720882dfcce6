/*
 * Runs the Player's World in a chosen dev scene and level, advances simulated time through Host,
 * and presses buttons by path. It then checks the texts, saved prefs, files and recorded calls
 * that result. Every test begins with Host.Reset and a new GUID-named save folder, which
 * World.Start receives as its Save option. Static records such as HeyzapAds.Calls and
 * IntegrationTest.Results are cleared before the scene starts, so only this run's entries count.
 */
extern alias player;
using System;
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityTest;
using Xunit;
using Options = player::Options;
using Scenes = player::Scenes;
using World = player::World;

// The developer scenes and tools, started through the Player's scene builders as `--scene NAME` does.
public class DevTests : GameSession
{

	/// <summary>
	/// One simulated second runs after World.Start, so the scene has had frames to build its
	/// objects before any Find or Click.
	/// </summary>
	void Start(string scene, int level = 0)
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "dev-tests-" + Guid.NewGuid().ToString("N"));
		world = World.Start(new Options { Save = Host.PersistentDataPath, Scene = scene, Level = level });
		Host.RunSeconds(1f);
	}

	static GameObject Find(string path) { return GameObject.Find(path); }

	/// <summary>
	/// Returns the texts in the order GetComponentsInChildren yields them, so the sequence asserts
	/// below also check order.
	/// </summary>
	static string[] Texts(string root, string name)
	{
		return Find(root).GetComponentsInChildren<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();
	}

	// J40 and J41 start as a new process does: SceneChanger's first scene is a dev scene, so the Start scene never
	// loads the game data; DataStorage loads it at its first touch, which must come after the Start scene.
	[Fact]
	public void J40_EditorPlaysTheChosenLevelWithGameUIAndSavesNothing() { AsNewProcess(nameof(PlayLevelOneInTheEditor)); }

	void PlayLevelOneInTheEditor()
	{
		Start("Editor", 1);
		Host.RunSeconds(2f);
		var controller = MonoSingleton<LevelController>.Instance;
		// The wait is capped at 600 frames, so a cutscene that never ends makes the asserts fail
		// instead of hanging the test.
		for (int i = 0; i < 600 && CutsceneController.Instance.Current != null; i++) Host.Frame(); // level 2 opens with its cutscene
		Assert.Equal("LevelEditor", Application.loadedLevelName);
		Assert.Equal(1, controller.CurrentLevel.Id);
		Click("GameUI/UIFormGame/BackButton");
		Host.RunSeconds(1f);
		Click("GameUI/UIFormPause/Resume");
		Host.RunSeconds(5f);
		Assert.Equal(EPlayState.Playing, controller.PlayState);
		Click("DevStatistics/StatisticsButton");
		Assert.Equal("1", Find("DevStatistics/Fields/Field0/Value").GetComponent<Text>().text);

		// After 40 more seconds the wave index is still -1 and the game is still Running. Level
		// points are read with -1 as the fallback, so getting -1 back shows no score was written
		// for this level.
		Host.RunSeconds(40f);
		Assert.Equal(-1, controller.WaveLoader.CurrentWaveIndex);
		Assert.Equal(Game.EState.Running, MonoSingleton<Game>.Instance.Current);
		Assert.Equal(-1, Prefs.GetLevelPoints(0, 1, -1));
		Assert.False(Prefs.GetHasPlayed(0, 1));
	}

	[Fact]
	public void J41_DevLevelSelectionListsTheDataAndStartsTheChosenLevel() { AsNewProcess(nameof(StartTheLastLevelFromTheList)); }

	void StartTheLastLevelFromTheList()
	{
		Start("DevLevelSelection");
		var worlds = DataStorage.Worlds;
		// One "World #id" title is expected per world, in data order. For example, worlds with ids
		// 0 and 1 give "World #0" and "World #1".
		Assert.Equal(Enumerable.Range(0, worlds.Count).Select(i => "World #" + worlds.GetAt(i).Id), Texts("DevLevelSelection/Content", "Title"));
		var levels = Find("DevLevelSelection/Content").GetComponentsInChildren<UIButton>();
		// There is one UIButton per level across all worlds. For example, worlds of 10 and 12
		// levels need 22 buttons.
		Assert.Equal(Enumerable.Range(0, worlds.Count).Sum(i => worlds.GetAt(i).Count), levels.Length);

		Assert.True(PointerInput.Click(levels.Last().gameObject));
		Host.RunSeconds(5f);
		// The last button is expected to start the last level of the last world, and CurrentInfo
		// must be that very object.
		var chosen = worlds.GetAt(worlds.Count - 1).GetAt(worlds.GetAt(worlds.Count - 1).Count - 1);
		Assert.Equal(EScene.Game, MonoSingleton<SceneChanger>.Instance.Current);
		Assert.Same(chosen, MonoSingleton<LevelController>.Instance.CurrentInfo);
		Assert.Equal(EPlayState.Playing, MonoSingleton<LevelController>.Instance.PlayState);
	}

	[Fact]
	public void J42_J43_FontLanguageAndCompressionScreensListTheData()
	{
		Start("Dev");
		// "GameFont" is dropped from the titles before comparing. The [1] below then takes the
		// second language entry, German.
		Assert.Equal(new[] { "English", "German" }, Texts("DevFontTest/Languages", "Title").Where(t => t != "GameFont"));
		var german = Find("DevFontTest/Languages").GetComponentsInChildren<UIDevLanguage>()[1];
		var chars = german.GetComponentsInChildren<UIDevLanguageChar>().Select(c => c.GetComponentInChildren<Text>().text).ToArray();
		Assert.Contains("ü", chars);
		Assert.DoesNotContain(" ", chars);
		// The German character list must contain no space and no character twice.
		Assert.Equal(chars.Distinct().Count(), chars.Length);

		Assert.Equal(string.Concat(FontUtility.GetOSFonts().Select(n => n + "\n")), Find("DevOSFont/output").GetComponent<Text>().text);
		Find("DevFontComparer/inputField").GetComponent<InputField>().text = "Straße straße";
		Click("DevFontComparer/Compare");
		Assert.Equal("STRAßE ", Find("DevFontComparer/outputField").GetComponent<InputField>().text);

		var rows = Find("DevCompression/Formats").GetComponentsInChildren<Transform>().Where(t => t.name == "Row(Clone)").ToArray();
		Assert.Equal(44, rows.Length);
		string Supported(string format) { return rows.First(r => r.Find("Format").GetComponent<Text>().text == format).Find("Supported").GetComponent<Text>().text; }
		// The Supported column holds bool.ToString output, "True" or "False", matching what
		// SystemInfo reports for that format.
		Assert.Equal(SystemInfo.SupportsTextureFormat(TextureFormat.DXT1).ToString(), Supported("DXT1"));
		Assert.Equal(SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA8).ToString(), Supported("ETC2_RGBA8"));
	}

	[Fact]
	public void J17_J44_J45_AdsVideoAndGameServicesTestersShowTheAnswers()
	{
		HeyzapAds.Calls.Clear();
		Start("Dev");
		Click("DevAds/UIFormAds/ShowMediation");
		Click("DevAds/UIFormAds/FetchInterstitial");
		Click("DevAds/UIFormAds/ShowInterstitial");
		Assert.Contains("Start dev-publisher 1", HeyzapAds.Calls);
		// Only the last three calls are compared, in order, so calls made earlier while the scene
		// started don't affect this check.
		Assert.Equal(new[] { "ShowMediationTestSuite", "HZInterstitialAd.Fetch", "HZInterstitialAd.Show" }, HeyzapAds.Calls.Skip(HeyzapAds.Calls.Count - 3));

		Click("DevRewardVideo/ShowRewardVideo");
		Host.RunSeconds(3f);
		Assert.StartsWith("Result: True", Find("DevRewardVideo/logLabel").GetComponent<Text>().text);
		Assert.EndsWith("Available changed to: False", Find("DevRewardVideo/logLabel").GetComponent<Text>().text);
		Assert.False(Find("DevRewardVideo/ShowRewardVideo").GetComponent<Button>().interactable);

		Click("DevGameServices/UserLogin");
		string output = Find("DevGameServices/output").GetComponent<Text>().text;
		Assert.Contains("Authenticated <True>", output);
		Assert.Contains("Player Identifier: 1001", output);
	}

	[Fact]
	public void J46_EquipmentIntegrationTestPasses()
	{
		IntegrationTest.Results.Clear();
		Start("Dev");
		Assert.NotNull(Find("ITEquipment/Player").GetComponent<UnitController>().Animator);
		Host.RunSeconds(12f);
		// Exactly one passed result, named ITEquipment, may be recorded. Any other passing entry
		// makes the sequence differ.
		Assert.Equal(new[] { "ITEquipment" }, IntegrationTest.Results.Where(r => r.passed).Select(r => r.name));
	}

	[Fact]
	public void J47_ScreenCaptureWritesAFilePerResolution()
	{
		Start("Dev");
		// After pressing C and running 12 frames, a PNG per listed resolution must exist in the
		// save folder. Time.timeScale must be back at 1.
		Host.KeyPress(KeyCode.C);
		Host.Run(12);
		foreach (var name in new[] { "1280x720.png", "1920x1080.png", "2048x1536.png" })
			Assert.True(File.Exists(Path.Combine(Host.PersistentDataPath, name)), name);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void J04_DevButtonsOnTheTitleScreenDoNothingInTheReleasePlayer()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "dev-tests-" + Guid.NewGuid().ToString("N"));
		Prefs.SetLastPlayedLevel(0, 0);
		// Adding the difference sets the balance to exactly 123 whatever it was before. For
		// example, a balance of 40 gets 83 added.
		Prefs.AddSoftCurrency(123 - Prefs.GetSoftCurrency());
		// No Scene option is given here, unlike in Start, so the Player opens its normal title
		// flow.
		world = World.Start(new Options { Save = Host.PersistentDataPath });
		Host.RunSeconds(6f);
		var main = MonoSingleton<UIManager>.Instance.GetForm<UIFormMain>();
		Assert.True(main.IsVisible);
		var unlock = Scenes.Get<UIButton>(main, "devButtonUnlock");
		var clear = Scenes.Get<UIButton>(main, "devButtonClear");
		Assert.False(unlock.gameObject.activeSelf || clear.gameObject.activeSelf);

		// The buttons are clicked even though hidden, and neither the unlock state nor the 123
		// balance may change.
		unlock.Click();
		clear.Click();
		Assert.False(Prefs.GetLevelUnlocked(1, 0, false));
		Assert.Equal(123, Prefs.GetSoftCurrency());
	}
}
