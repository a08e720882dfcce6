/*
 * Checks the title screen and the map as a returning player: tap to start, level cards, energy
 * spent by Play, English texts, the back key and a locked world's message. Boot gives each call a
 * new temp folder, so a second Boot keeps only the prefs its callback sets; a patch folder of
 * edited data files can be passed as newer data. OpenMap then taps past the title screen.
 */
extern alias player;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Options = player::Options;
using Scenes = player::Scenes;
using World = player::World;

// The title screen and the map, booted through the Player's scene builders as a returning player.
public class MenuTests : GameSession
{

	// A player who has played level 1 starts the game: boot, splash, then the title screen.
	// 'prefs' sets saved values first; 'patch' is a folder of newer data files the backend serves.
	void Boot(Action prefs = null, string patch = null)
	{
		Host.Reset();
		if (world != null) world.Dispose();
		// A new GUID each call, unlike EconomyTests, so nothing carries over between boots.
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "menu-tests-" + Guid.NewGuid().ToString("N"));
		Prefs.SetLastPlayedLevel(0, 0);
		if (prefs != null) prefs();
		world = World.Start(new Options { Save = Host.PersistentDataPath, Patch = patch });
		Host.RunSeconds(6f);
	}

	static void OpenMap()
	{
		Click("UI/UIFormMain/TapToStart", 1f);
		Host.RunSeconds(1f);
	}

	[Fact]
	public void J03_TapToStartOpensTheMapWithTheCurrencyBar()
	{
		Boot();
		Assert.True(Form<UIFormMain>().IsVisible);
		Assert.False(Form<UIFormMap>().IsVisible);
		OpenMap();
		Assert.False(Form<UIFormMain>().IsVisible);
		Assert.True(Form<UIFormMap>().IsVisible && Form<UIFormBase>().IsVisible);
		// Coins are shown with thousands separators.
		Assert.Equal(Prefs.GetSoftCurrency().ToString("#,##0"), Text("UI/UIFormBase/CurrencyButton/Text"));
		Assert.Equal("5", Text("UI/EnergyBar/EnergyButton/Text"));
	}

	[Fact]
	public void J05_ALevelOpensItsCard_AWonWorldShowsTheStarsTheNextOneNeeds()
	{
		Boot();
		OpenMap();
		Tap(Scenes.LevelPosition(0, 0));
		Assert.True(Form<UIFormPlay>().IsVisible);
		Assert.Equal("1", Text("UI/UIFormPlay/LevelNumber"));
		Assert.Equal("Kill 3 enemies", Text("UI/UIFormPlay/Objective0/Text"));
		Assert.True(Form<UIFormPlay>().transform.Find("EnergyCost").gameObject.activeSelf);
		Click("UI/UIFormPlay/BackButton", 1f);
		Assert.False(Form<UIFormPlay>().IsVisible);

		// Locked levels are hidden on the map (MapLevel.SetState).
		var level2 = Array.Find(GameObject.Find("Map").GetComponentsInChildren<MapLevel>(true), l => l.LevelId == 1);
		// Level index 1 is still locked, so its map object is inactive.
		Assert.False(level2.gameObject.activeSelf);

		// A locked world's message, as the game reaches it: world 1's last level won while world 2 asks more stars than
		// world 1 gives (a newer WorldList.txt from the backend asks 9; levels 1 and 2 hold 3, level 3 gives 3).
		string patch = Host.PersistentDataPath + "-patch";
		Directory.CreateDirectory(patch);
		File.WriteAllText(Path.Combine(patch, "WorldList.txt"), File.ReadAllText(Path.Combine(Host.DataPath, "Data", "WorldList.txt"))
			.Replace("\"_requirement\": 6", "\"_requirement\": 9"));
		Boot(() =>
		{
			NothingDue();
			Prefs.SetLevelStars(0, 0, 2);
			Prefs.SetLevelStars(0, 1, 1);
			Prefs.SetLevelUnlocked(0, 1, true);
			Prefs.SetLevelUnlocked(0, 2, true);
			Prefs.SetHasSeenPowerTutorial(true, 2);
		}, patch);
		OpenMap();
		Tap(Scenes.LevelPosition(0, 2));
		Click("UI/UIFormPlay/PlayButton", 1f);
		RunUntil(() => LevelController.Instance != null && LevelController.Instance.PlayState == EPlayState.Playing);
		ClearTargetsLevel();
		ClaimRewards();
		Click("GameUI/UIFormEndGame/Highscore/Won/Next");
		// Polls for up to 20 seconds until the locked message has text.
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main && GameObject.Find("UI/UIFormMap/Locked/Text") != null && Text("UI/UIFormMap/Locked/Text") != "", 20f);
		// 9 required - 6 held = 3.
		Assert.Equal("You need 3 stars!", Text("UI/UIFormMap/Locked/Text"));
		Assert.False(DataStorage.Worlds.Get(1).IsUnlocked);
	}

	[Fact]
	public void J06_PlaySpendsOneEnergyAndLoadsTheLevel()
	{
		Boot(() => Prefs.SetLevelUnlocked(0, 1, true));
		OpenMap();
		Tap(Scenes.LevelPosition(0, 1));
		Assert.Equal("2", Text("UI/UIFormPlay/LevelNumber"));
		Assert.True(Form<UIFormPlay>().transform.Find("EnergyCost").gameObject.activeSelf);
		Assert.Equal(5, Energy.Instance.Value);
		Click("UI/UIFormPlay/PlayButton", 1f);
		// Play spends one energy: 5 -> 4.
		Assert.Equal(4, Energy.Instance.Value);
		Host.RunSeconds(3f);
		int worldId, levelId;
		Prefs.GetLastPlayedLevel(out worldId, out levelId);
		// The level played is saved as the last played, world 0, level 1.
		Assert.Equal((0, 1), (worldId, levelId));
		Assert.Equal("Game", Application.loadedLevelName);
	}

	[Fact]
	public void J31_TextsOnScreenAreTheEnglishStrings()
	{
		Boot();
		Assert.Equal("Tap to start", Text("UI/UIFormMain/TapToStart/Text"));
		OpenMap();
		Assert.Equal("Viking Shore", Text("UI/UIFormMap/WorldSign/Label"));
		Assert.Equal("Settings", Text("UI/UIFormMap/SettingsButton/Text"));
		Tap(Scenes.LevelPosition(0, 0));
		Assert.Equal("Viking Shore", Text("UI/UIFormPlay/LevelName"));
		Assert.Equal("Play", Text("UI/UIFormPlay/PlayButton/Text"));
	}

	[Fact]
	public void J36_BackKeyOnTheMapAsksAndQuits()
	{
		Boot();
		OpenMap();
		Host.KeyPress(KeyCode.Escape);
		Host.Run(2);
		Assert.True(Form<UIFormQuitConfirmation>().IsVisible);
		Assert.Equal("Do you want to quit?", Text("UI/UIFormQuitConfirmation/Label"));
		// The quit request is made only after Yes.
		Assert.False(Host.QuitRequested);
		Click("UI/UIFormQuitConfirmation/Yes", 1f);
		Assert.True(Host.QuitRequested);
	}
}
