/*
 * Plays levels end to end by feeding strokes, touches, key presses and frames to the host, then
 * checks statistics, forms, play state and saved prefs. Boot starts either a new player, carried
 * through level 1's tutorial, or a returning player on the map; Play boots as returning and loads
 * a chosen level directly through the Game scene. Each test instance has its own save folder,
 * which the win test reopens through a restart. Being in the xUnit collection "Host", these tests
 * do not run in parallel with other tests of that collection.
 */
extern alias player;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Levels played through the Player's scenes (Start -> Game + GameUI), with touches as the Player feeds them.
[Collection("Host")]
public class LevelTests : GameSession
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder, shared by its
	/// Boot calls.
	/// </summary>
	readonly string save = Path.Combine(Path.GetTempPath(), "level-tests-" + Guid.NewGuid().ToString("N"));

	// A first run: the Start scene sends a new player straight into world 1, level 1. A returning player gets the map.
	void Boot(bool returning = false, Action prefs = null)
	{
		Host.Reset();
		if (world != null) world.Dispose();
		Host.PersistentDataPath = save;
		// Only a returning player has a last-played level; without it the start goes straight to
		// level 1.
		if (returning) Prefs.SetLastPlayedLevel(0, 0);
		if (prefs != null) prefs();
		world = player::World.Start(new player::Options { Save = save });
		// A new player lands in the tutorial, passed here so the test starts with the level handed
		// over.
		if (!returning) PassTutorial();
	}

	// A level unlocked on the map started the way its card does it (GameScene.Set, SceneChanger.ChangeTo); level 3's
	// rune tutorial seen (MetaTests J32 plays it).
	void Play(int worldIndex, int levelIndex)
	{
		// The level is unlocked, and the power tutorial for level index 2 marked seen, before the
		// world starts.
		Boot(true, () => { Prefs.SetLevelUnlocked(worldIndex, levelIndex, true); Prefs.SetHasSeenPowerTutorial(true, 2); });
		// Scenes are changed only once the map is loaded and nothing is loading.
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main && !SceneChanger.Instance.IsLoading);
		var info = DataStorage.Worlds.Get(worldIndex).Get(levelIndex);
		((GameScene)SceneChanger.Instance.GetScene(EScene.Game)).Set(info, false);
		// Set must come before ChangeTo so the Game scene loads the chosen level.
		SceneChanger.Instance.ChangeTo(EScene.Game);
		// Matching CurrentInfo confirms the level requested is the one running.
		RunUntil(() => LevelController.Instance != null && LevelController.Instance.CurrentInfo == info && LevelController.Instance.PlayState == EPlayState.Playing);
		RunUntil(() => CutsceneController.Instance.Current == null, 10f); // level 2 opens with its cutscene
	}

	[Fact]
	public void J07_J10_AStrokeFromTheHeroThrowsTheAxeKillsTheWave_TheRewardsAreClaimedAndTheWinIsSaved()
	{
		Boot();
		RunUntil(() => Alive.Length == 3);
		var stats = Game.Instance.Statistics;

		Stroke(new Vector2(0f, LaneY(3)), new Vector2(12f, LaneY(3)));
		Host.RunSeconds(1);
		// The stroke starts at x = 0, not at the hero, so no axe is thrown.
		Assert.Equal(0, stats.ThrowCount.Value);

		ThrowAlong(LaneY(3));
		Assert.Equal(1, stats.ThrowCount.Value);
		Assert.Equal(1, stats.TotalKilled.Value);
		Assert.True(stats.Points.Value > 0);
		// A kill shows a positive number on the numbers form.
		Assert.Contains(UIManager.Instance.GetForm<UIFormNumbers>().GetComponentsInChildren<UINumber>(true), n => n.Value > 0);
		ThrowAlong(LaneY(4));
		ThrowAlong(LaneY(1));

		// Three throws along lanes 3, 4 and 1 clear the wave and win.
		RunUntil(() => Game.Instance.Current == Game.EState.Won);
		int points = stats.Points.Value;

		// J10: the results page, each objective's reward credited when claimed, then Next to the map
		RunUntil(() => UIManager.Instance.GetForm<UIFormEndGame>().IsVisible, 10f);
		int coins = Prefs.GetSoftCurrency(), energy = Energy.Instance.Value;
		var claims = UIManager.Instance.GetForm<UIFormEndGame>().GetComponentsInChildren<UIObjectiveClaim>();
		// All objectives must be unlocked here, so level 1's objectives are all met by this win.
		RunUntil(() => claims.All(c => c.CurrentState == UIObjectiveClaim.EState.Unlocked && !c.IsAnimating), 10f);
		ClaimRewards();
		Assert.Equal(coins + 75, Prefs.GetSoftCurrency());
		// Claiming every reward adds 75 coins and 1 energy.
		Assert.Equal(energy + 1, Energy.Instance.Value);
		Assert.True(DataStorage.Worlds.Get(0).Get(0).Objectives.All(o => o.IsCollected));
		// the highscore page shows the image of the stars earned
		Assert.Equal(new[] { false, false, true }, new[] { 1, 2, 3 }.Select(n => GameObject.Find("GameUI/UIFormEndGame/Highscore/Stars" + n) != null));
		Click("GameUI/UIFormEndGame/Highscore/Won/Next");
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main);
		Host.Quit();
		// Quit plus one frame before disposing, so the game writes its save.
		Host.Frame();
		world.Dispose();

		// a restart reads the save: stars, points, the next level unlocked
		Host.Reset();
		Host.PersistentDataPath = save + "-elsewhere";
		// The host now points at an empty folder, so any value read after the restart comes from
		// the save folder in Options.
		Assert.False(CPlayerPrefs.HasKey("Level_0x0_stars"));
		world = player::World.Start(new player::Options { Save = save });
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main);
		var level = DataStorage.Worlds.Get(0).Get(0);
		Assert.Equal(3, level.Stars);
		Assert.Equal(points, level.Points);
		// Stars, points and the unlocked next level all survive the restart.
		Assert.True(DataStorage.Worlds.Get(0).Get(1).IsUnlocked);
	}

	[Fact]
	public void J09_J10_AUnitAtTheFlowersOpensReviveThenTheLossIsShownAndHomeGoesToTheMap()
	{
		Boot();
		RunUntil(() => Alive.Length == 3);
		var revive = UIManager.Instance.GetForm<UIFormRevive>();
		// No throws are made, so a unit reaches the flowers and the revive form opens.
		RunUntil(() => revive.IsVisible, 60f);
		Assert.Equal(EPlayState.Paused, LevelController.Instance.PlayState);
		int coins = Prefs.GetSoftCurrency();

		Click("GameUI/UIFormRevive/Revive");
		// Revive costs the configured soft price for the first revive, index 0.
		Assert.Equal(coins - DataStorage.Configuration.GetRevivePrice(0).Soft, Prefs.GetSoftCurrency());
		Assert.False(revive.IsVisible);
		Assert.Equal(EPlayState.Playing, LevelController.Instance.PlayState);
		Assert.Equal(Game.EState.Running, Game.Instance.Current);

		RunUntil(() => revive.IsVisible, 60f);
		Click("GameUI/UIFormRevive/Close");
		// Closing the second offer loses the level.
		Assert.Equal(Game.EState.Lost, Game.Instance.Current);
		var endGame = UIManager.Instance.GetForm<UIFormEndGame>();
		RunUntil(() => endGame.IsVisible, 10f);
		Assert.NotNull(GameObject.Find("GameUI/UIFormEndGame/Highscore/Lost/Home"));
		Assert.Null(GameObject.Find("GameUI/UIFormEndGame/Highscore/Won"));
		// Only the Lost page exists and level 1 has no stars.
		Assert.Equal(0, DataStorage.Worlds.Get(0).Get(0).Stars);

		Click("GameUI/UIFormEndGame/Highscore/Lost/Home");
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main);
	}

	[Fact]
	public void J08_BackPausesResumeCountsDownReplaySpendsEnergyHomeLeaves()
	{
		// Level index 1, the second level.
		Play(0, 1);
		var pause = UIManager.Instance.GetForm<UIFormPause>();
		Host.KeyPress(KeyCode.Escape);
		Host.Run(2);
		Assert.True(pause.IsVisible);
		Assert.Equal(EPlayState.Paused, LevelController.Instance.PlayState);
		// The pause form lists the level's first objective, text as GetDescription(true) gives it.
		Assert.Equal(DataStorage.Worlds.Get(0).Get(1).Objectives[0].GetDescription(true), GameObject.Find("GameUI/UIFormPause/Objective0/Text").GetComponent<UnityEngine.UI.Text>().text);

		Click("GameUI/UIFormPause/Resume");
		Assert.False(pause.IsVisible);
		// Resume hides the form but play stays paused until the countdown ends.
		Assert.Equal(EPlayState.Paused, LevelController.Instance.PlayState);
		RunUntil(() => LevelController.Instance.PlayState == EPlayState.Playing, 5f);

		RunUntil(() => Alive.Length > 0);
		Click("GameUI/UIFormGame/BackButton");
		Assert.True(pause.IsVisible);
		int energy = Energy.Instance.Value;
		Click("GameUI/UIFormPause/Replay");
		RunUntil(() => !pause.IsVisible, 5f);
		// Replay costs one energy and clears the living units before the level restarts.
		Assert.Equal(energy - 1, Energy.Instance.Value);
		Assert.Empty(Alive);
		Assert.Equal(EPlayState.Playing, LevelController.Instance.PlayState);
		RunUntil(() => Alive.Length > 0);

		Host.KeyPress(KeyCode.Escape);
		Host.Run(2);
		Click("GameUI/UIFormPause/Home");
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main);
	}

	[Fact]
	public void J12_AKillLeavesADropWhichATapCollects()
	{
		Play(0, 1);
		RunUntil(() => Alive.Length == 2);
		int coins = Prefs.GetSoftCurrency();
		// A stroke from the hero's x along lane 2 throws the axe.
		Stroke(new Vector2(player::Scenes.HeroPosition.x, LaneY(2)), new Vector2(12f, LaneY(2)));
		RunUntil(() => UnityEngine.Object.FindObjectsOfType<DropItem>().Length > 0, 5f);
		Host.RunSeconds(0.5f);
		var drop = UnityEngine.Object.FindObjectsOfType<DropItem>()[0];
		Vector2 at = Camera.main.WorldToScreenPoint(drop.transform.position);
		// A touch down and up on the drop's screen point.
		Host.Touch(0, TouchPhase.Began, at);
		Host.Frame();
		Host.Touch(0, TouchPhase.Ended, at);
		Host.Frame();
		Assert.True(drop.IsCollected);
		Host.RunSeconds(2);
		// Two seconds for the collected drop to credit coins.
		Assert.True(Prefs.GetSoftCurrency() > coins);
	}

	[Fact]
	public void J11_ATargetsLevelCountsThrowsAndEndsWhenTheyRunOut_TheLastThrowThatClearsItWins()
	{
		Play(0, 2);
		var mode = LevelController.Instance.GetComponentInChildren<GMCTargets>();
		Assert.NotNull(mode);
		Assert.True(UIManager.Instance.GetForm<UIFormGMTargets>().IsVisible);
		RunUntil(() => Alive.Length == 3);
		Host.RunSeconds(2.5f);

		ThrowAlong(LaneY(1));
		// One kill spends one throw: 3 -> 2.
		Assert.Equal(2, mode.ThrowsRemaining);
		Assert.Equal(1, Game.Instance.Statistics.TotalKilled.Value);
		ThrowAlong(LaneY(5));
		ThrowAlong(LaneY(5));
		Assert.Equal(0, mode.ThrowsRemaining);
		// After the three throws, no throws remain and the level is lost.
		Assert.Equal(Game.EState.Lost, Game.Instance.Current);

		// Once more, cleared by the last throw: the win's own reset of the axe is no lost throw.
		Play(0, 2);
		mode = LevelController.Instance.GetComponentInChildren<GMCTargets>();
		// Cleared so only this play's analytics events are checked.
		Prime31.FlurryAnalytics.Events.Clear();
		ClearTargetsLevel();
		// All three throws are used, yet the level ends as won, not failed.
		Assert.Equal(0, mode.ThrowsRemaining);
		Assert.Equal(Game.EState.Won, Game.Instance.Current);
		ClaimRewards();
		Assert.DoesNotContain("logEvent Level_Failed {Level=0002}", Prime31.FlurryAnalytics.Events);
		Assert.Contains("logEvent Level_Completed {Level=0002}", Prime31.FlurryAnalytics.Events);
	}

	[Fact]
	public void J11_AUnitDragLevelSendsADraggedUnitDownTheLaneItIsDroppedOn()
	{
		Play(1, 0);
		Assert.NotNull(LevelController.Instance.GetComponentInChildren<GMCUnitDrag>());
		var form = UIManager.Instance.GetForm<UIFormGMDragUnit>();
		Assert.True(form.IsVisible);
		// Button 1 is hidden in this level.
		Assert.False(form.GetButton(1).gameObject.activeSelf);
		var brute = form.GetButton(2);
		Vector2 lane = Camera.main.WorldToScreenPoint(new Vector2(0f, LaneY(3) + 0.5f));
		// A mouse drag of the Brute button to half a unit above lane 3, one frame per step.
		Assert.True(PointerInput.Drag(brute.gameObject, brute.transform.position, lane, 10, p => { Host.MousePosition = p; Host.Frame(); }));
		Host.Run(2);
		// The Brute button's count is 2 after the drop.
		Assert.Equal(2, brute.Count);

		// the dropped unit: snapped to the lane, sent through the mode's axe (a Brute keeps 1 of its 2 lives), walking left
		var unit = Assert.Single(UnityEngine.Object.FindObjectsOfType<AiControls>(), a => !a.useCollisionEvents);
		Assert.Equal(AiControls.EState.Alive, unit.State);
		// The Brute's 2 lives minus the one taken by the mode's axe leaves 1.
		Assert.Equal(1f, unit.Controller.Stats.GetValue(EUnitStat.Life));
		Vector3 at = unit.transform.position;
		// Snapped to lane 3's height, within two decimals.
		Assert.Equal(LaneY(3), at.y, 2);
		Host.RunSeconds(2);
		// Two seconds of walking move it left by between 1 and 1.5 units, on the same lane.
		Assert.InRange(unit.transform.position.x, at.x - 1.5f, at.x - 1f);
		Assert.Equal(at.y, unit.transform.position.y, 2);
	}
}
