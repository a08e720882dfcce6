/*
 * Drives the meta-game screens end to end: each test boots a fresh World into its own temporary
 * save folder, seeds prefs before the boot, then steers the game with clicks, touches and frame
 * steps from GameSession and checks prefs, visible forms and on-screen text. Boot and BootFirstRun
 * both assign a new PersistentDataPath before any pref is written, so the seeding callbacks shape
 * exactly what World.Start loads. PlaySecondLevel and WinLevel build on Boot for the tests that
 * play a level. Time-dependent checks compare against the real clock with small tolerances.
 */
extern alias player;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Options = player::Options;
using Scenes = player::Scenes;
using World = player::World;

// The meta game (achievements, daily reward, treasure, settings, tutorials, cutscene, rate-my-app,
// notifications), booted through the Player's scene builders.
public class MetaTests : GameSession
{

	// A returning player who has unlocked level 2 (the daily reward and treasure open then); prefs set before the boot.
	void Boot(Action prefs = null)
	{
		Host.Reset();
		// Disposing the previous world lets one test boot twice, as J32 does after BootFirstRun.
		if (world != null) world.Dispose();
		// A GUID in the folder name gives every boot an empty save, so no earlier run's prefs or
		// files carry over.
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "meta-tests-" + Guid.NewGuid().ToString("N"));
		// World 0, level index 0 last played and index 1 unlocked make this a returning player
		// with the second level open.
		Prefs.SetLastPlayedLevel(0, 0);
		Prefs.SetLevelUnlocked(0, 1, true);
		// The caller's prefs run after the defaults above, so they can override them.
		if (prefs != null) prefs();
		// Clearing the recorded notifications keeps J29's checks limited to what this run
		// schedules.
		Prime31.EtceteraAndroid.Notifications.Clear();
		world = World.Start(new Options { Save = Host.PersistentDataPath });
		// Six seconds of game time covers boot and splash until the title screen's TapToStart is
		// clickable; SocialTests.ToMap waits the same.
		Host.RunSeconds(6f);
	}

	static void OpenMap() { Click("UI/UIFormMain/TapToStart", 2f); }

	[Fact]
	public void J22_DailyRewardGivesTodaysRewardOnce()
	{
		// Yesterday's day 1 was collected: today is day 2 (75 coins, 1 energy).
		Boot(() =>
		{
			// A reward collected a day ago makes today the next day in the cycle, day 2.
			Prefs.SetDateTime("Reward_Time", DateTime.Now.AddDays(-1), CPlayerPrefs.EPriority.Important);
			CPlayerPrefs.SetBoolean("Reward_Collected", true, CPlayerPrefs.EPriority.Normal);
			// A treasure time of now means the chest isn't due, so only the reward flow appears on
			// the map.
			Prefs.SetDateTime("DailyTreasureTime", DateTime.UtcNow, CPlayerPrefs.EPriority.Important);
		});
		OpenMap();
		// The narrator is shown before the reward form; tapping it is what brings the form up.
		Assert.True(Form<UIFormNarrator>().IsVisible);
		Click("UI/UIFormNarrator/Tap", 1f);
		Assert.True(Form<UIFormDailyReward>().IsVisible);
		Assert.Equal(2, DailyReward.Day);
		int coins = Prefs.GetSoftCurrency();
		Click("UI/UIFormDailyReward/Claim", 3f);
		Assert.Equal(coins + 75, Prefs.GetSoftCurrency());
		Assert.True(DailyReward.Collected);
		// Claiming moves the last-open time to today, which is what blocks a second claim.
		Assert.Equal(DateTime.Now.Date, DailyReward.LastOpenTime.Date);

		Click("UI/UIFormDailyReward/Close", 1f);
		Click("UI/UIFormMap/DailyChestButton", 1f);
		Assert.True(Form<UIFormDailyReward>().IsVisible);
		// Reopened from the map's chest button, the form shows but Claim is no longer
		// interactable; the click below proves the coins stay at +75.
		Assert.False(GameObject.Find("UI/UIFormDailyReward/Claim").GetComponent<Selectable>().IsInteractable());
		Click("UI/UIFormDailyReward/Claim", 1f);
		Assert.Equal(coins + 75, Prefs.GetSoftCurrency());
	}

	[Fact]
	public void J23_TreasureChestOpensWhenDueAndSetsTheNextTime()
	{
		Boot(() =>
		{
			NothingDue();
			// Twenty-five minutes in the past makes the chest due when the map loads.
			Prefs.SetDateTime("DailyTreasureTime", DateTime.UtcNow.AddMinutes(-25), CPlayerPrefs.EPriority.Important);
		});
		OpenMap();
		var chest = GameObject.Find("Map/DailyTreasure/Chest");
		Assert.NotNull(chest);
		// The chest pays either coins or a rune, so the counts of all consumables are summed
		// before and after to catch either.
		int coins = Prefs.GetSoftCurrency(), runes = 0;
		for (int i = 0; i < DataStorage.Consumables.Count; i++) runes += Prefs.GetInventoryItem(DataStorage.Consumables.GetAt(i).Id);
		// The chest is a world object, not UI, so it is tapped through raw touch began and ended
		// at its screen projection, one frame apart.
		Vector2 p = Camera.main.WorldToScreenPoint(chest.transform.position);
		Host.Touch(0, TouchPhase.Began, p);
		Host.Frame();
		Host.Touch(0, TouchPhase.Ended, p);
		Host.RunSeconds(1f);
		Assert.True(Form<UIFormGift>().IsVisible);
		// Opening the chest resets its time to now, to within a minute.
		Assert.True((DateTime.UtcNow - Prefs.GetDateTime("DailyTreasureTime")).TotalMinutes < 1);
		Click("UI/UIFormGift/Chest", 1f);
		int runesNow = 0;
		for (int i = 0; i < DataStorage.Consumables.Count; i++) runesNow += Prefs.GetInventoryItem(DataStorage.Consumables.GetAt(i).Id);
		Assert.True(Prefs.GetSoftCurrency() == coins + 100 || runesNow == runes + 1);
		// After four seconds the gift form has closed and the chest is gone from the map until its
		// next due time.
		Host.RunSeconds(4f);
		Assert.False(Form<UIFormGift>().IsVisible);
		Assert.Null(GameObject.Find("Map/DailyTreasure/Chest"));
	}

	[Fact]
	public void J30_SettingsChangeVolumeNotificationsAndLanguage()
	{
		Boot(NothingDue);
		OpenMap();
		Click("UI/UIFormMap/SettingsButton", 1f);
		Assert.Equal(1f, Prefs.GetVolume(EAudioType.Music));
		// The checks below show a 100-pixel drag left taking music from 1 to 0.5 and a 200-pixel
		// drag taking sfx to 0.
		PointerInput.Drag(GameObject.Find("UI/UIFormSettings/Music"), Vector2.zero, new Vector2(-100f, 0f), 5);
		PointerInput.Drag(GameObject.Find("UI/UIFormSettings/Sfx"), Vector2.zero, new Vector2(-200f, 0f), 5);
		// One frame lets the new volumes reach prefs and the audio source.
		Host.Frame();
		Assert.Equal(0.5f, Prefs.GetVolume(EAudioType.Music), 3);
		Assert.Equal(0f, Prefs.GetVolume(EAudioType.SFX), 3);
		// The music source's own volume follows the pref, not only the stored value.
		Assert.Equal(0.5f, GameObject.Find("Game/UIAudioController/Music/_musicSource").GetComponent<AudioSource>().volume, 3);

		// Notifications start on, so one click turns them off.
		Click("UI/UIFormSettings/Notifications", 1f);
		Assert.False(Prefs.GetNotificationsEnabled());

		// From the default language, the next one is German, and the form's texts are relocalised
		// at once.
		Click("UI/UIFormSettings/NextLanguage", 1f);
		Assert.Equal(ELanguage.German, Prefs.GetLanguage());
		Assert.Equal("Einstellungen", Text("UI/UIFormSettings/Title"));
		Assert.Equal("Musik", Text("UI/UIFormSettings/Music/Text"));
	}

	[Fact]
	public void J20_AchievementsListAndClaimOnce()
	{
		// A value of 10 on achievement 0 completes its first tier, so its Claim is live.
		Boot(() => { NothingDue(); Prefs.SetAchievementValue(0, 10u); });
		OpenMap();
		Click("UI/UIFormMap/AchievementsButton", 1f);
		Assert.True(Form<UIFormAchievements>().IsVisible);
		var entries = GameObject.Find("UI/UIFormAchievements/Scroll/Content").GetComponentsInChildren<UIAchievement>();
		Assert.Equal(4, entries.Length);
		Assert.Equal("Axe Master", entries[0].transform.Find("Title").GetComponent<Text>().text);
		// The description shows the current value over the tier's target.
		Assert.Equal("Kill 10 enemies (10/10)", entries[0].transform.Find("Description").GetComponent<Text>().text);
		int coins = Prefs.GetSoftCurrency();
		var claim = entries[0].transform.Find("Buttons/Claim").gameObject;
		PointerInput.Click(claim);
		Host.RunSeconds(4f);
		// Claiming pays 25 coins and moves to the next tier, whose progress starts again at 0 of
		// 50.
		Assert.Equal(coins + 25, Prefs.GetSoftCurrency());
		Assert.Equal(1u, Prefs.GetAchievementLevel(0, 0u));
		Assert.Equal("Kill 50 enemies (0/50)", entries[0].transform.Find("Description").GetComponent<Text>().text);
		// A second click on the same button must pay nothing.
		PointerInput.Click(claim);
		Host.RunSeconds(1f);
		Assert.Equal(coins + 25, Prefs.GetSoftCurrency());
	}

	[Fact]
	public void J29_PauseSchedulesNotificationsAndResumeCancelsThem()
	{
		Boot(NothingDue);
		OpenMap();
		var notifications = Prime31.EtceteraAndroid.Notifications;
		// One energy spent: "energy full" when it has grown back, and the daily reward reminder at noon after the next
		// midnight, both computed on this pause.
		Energy.Instance.UseEnergy();
		// Pausing is what schedules the reminders; the next frame lets that run.
		Host.Pause(true);
		Host.Frame();
		var energy = notifications.Find(n => n.id == 1);
		Assert.Equal("Energy is full", energy.title);
		// Fire time is now plus one regeneration period, within five seconds.
		Assert.Equal(DateTime.Now.AddSeconds(DataStorage.Configuration.EnergyRegenerationTime), energy.fireTime, TimeSpan.FromSeconds(5));
		var daily = notifications.Find(n => n.id == 2);
		Assert.Equal("Daily reward", daily.title);
		// The daily reminder fires at noon tomorrow.
		Assert.Equal(DateTime.Today.AddDays(1).AddHours(12), daily.fireTime, TimeSpan.FromSeconds(5));
		// Resuming cancels every scheduled reminder.
		Host.Pause(false);
		Host.Frame();
		Assert.Empty(notifications);

		// Energy full: the daily reward reminder only.
		Energy.Instance.FillEnergy();
		Host.Pause(true);
		Host.Frame();
		Assert.Equal(2, Assert.Single(notifications).id);
		Host.Pause(false);
		Host.Frame();
		Assert.Empty(notifications);
	}

	[Fact]
	public void J33_OutOfEnergyTheShopOpensWithTheFreeRefillTutorial()
	{
		Boot(() =>
		{
			NothingDue();
			// Zero energy with a regeneration timestamp of now keeps any energy from growing back
			// during the boot.
			Prefs.SetEnergyCount(0);
			Prefs.SetDateTime("Energy_Time", DateTime.UtcNow, CPlayerPrefs.EPriority.Important);
		});
		OpenMap();
		// Tapping the energy bar while empty opens the energy shop with the narrator's refill
		// tutorial over it.
		Click("UI/EnergyBar/EnergyButton", 1f);
		Assert.True(Form<UIFormShopEnergy>().IsVisible);
		Assert.True(Form<UIFormNarrator>().IsVisible);
		Assert.Equal("Out of energy? Have this refill on me!", Text("UI/UIFormNarrator/pivotTransform/Tutorial(Clone)/Text"));
	}

	#region Levels

	// A new player: the first run goes straight into level 1.
	void BootFirstRun(Action prefs = null)
	{
		Host.Reset();
		// No level prefs are seeded, so the game treats this as a first run and goes straight into
		// level 1.
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "meta-tests-" + Guid.NewGuid().ToString("N"));
		if (prefs != null) prefs();
		world = World.Start(new Options { Save = Host.PersistentDataPath });
		// Returns only once level 1 is actually playing.
		RunUntil(() => LevelController.Instance != null && LevelController.Instance.PlayState == EPlayState.Playing);
	}

	// Level 2 from the map's level card.
	void PlaySecondLevel(Action prefs = null)
	{
		Boot(() => { NothingDue(); if (prefs != null) prefs(); });
		OpenMap();
		// Level index 1 of world 0 is the second level; tapping its map position opens its card.
		Tap(Scenes.LevelPosition(0, 1));
		Click("UI/UIFormPlay/PlayButton", 1f);
		RunUntil(() => LevelController.Instance != null && LevelController.Instance.PlayState == EPlayState.Playing);
	}

	// Throws at the units on screen until the level is won.
	static void WinLevel()
	{
		// At most 40 attempts; the loop also stops as soon as the game reports Won.
		for (int i = 0; i < 40 && Game.Instance.Current != Game.EState.Won; i++)
		{
			// Picks the leftmost unit already past x 11, the nearest one on screen, and throws
			// along its height.
			var target = Alive.Where(u => u.transform.position.x < 11f).OrderBy(u => u.transform.position.x).FirstOrDefault();
			// With no unit in reach, half a second passes for the next wave to walk in.
			if (target != null) ThrowAlong(target.transform.position.y); else Host.RunSeconds(0.5f);
		}
		// Fails the test if 40 attempts didn't win.
		Assert.Equal(Game.EState.Won, Game.Instance.Current);
	}

	[Fact]
	public void J32_FirstLevelTutorialShowsTheThrowThenHandsOver_TheThirdTheDeathRune()
	{
		BootFirstRun();
		var tutorial = Form<UIFormTutorial>();
		RunUntil(() => tutorial.IsVisible);
		Assert.False(Form<UIFormGame>().IsVisible);
		RunUntil(() => Form<UIFormNarrator>().IsVisible, 5f);
		Assert.Equal("Draw a line from Redbeard to throw your axe!", Text("GameUI/UIFormNarrator/pivotTransform/Neutral(Clone)/Text"));

		// the hand draws the throw and the axe kills the Viking; the player's own finger does nothing meanwhile
		RunUntil(() => Alive.Length == 1);
		// While the tutorial runs, the player's throw returns false and does nothing; the
		// tutorial's own hand throws instead.
		Assert.False(ThrowAlong(Alive[0].transform.position.y));
		RunUntil(() => Hero.Weapon.State == EIWeapon.EState.Thrown);
		RunUntil(() => Alive.Length == 0 && Hero.Weapon.State == EIWeapon.EState.Held, 10f);
		// The tutorial isn't marked seen until GO is pressed.
		Assert.False(Prefs.GetHasSeenTutorial(0, 0, 0));

		// "GO!" ends it: remembered, the game's UI back, the player's throw counts
		RunUntil(() => tutorial.IsInputEnabled, 5f);
		Click("GameUI/UIFormTutorial/Continue", 1f);
		// Pressing GO records the seen flag for world 0, level 0, step 0.
		Assert.True(Prefs.GetHasSeenTutorial(0, 0, 0));
		RunUntil(() => !tutorial.IsVisible && Form<UIFormGame>().IsVisible, 5f);
		RunUntil(() => Alive.Length > 0 && Alive[0].transform.position.x < 11f);
		Assert.True(ThrowAlong(Alive[0].transform.position.y));
		// Only the player's throw counts; the tutorial's throw left the count at 0.
		Assert.Equal(1, Game.Instance.Statistics.ThrowCount.Value);

		// Level 3, the one where the Death rune opens: a rune drops and the tap points at it; picked up, the tap points
		// at its orb; the orb used, a second rune drops, and picking that up ends the tutorial.
		Boot(() => { NothingDue(); Prefs.SetLevelUnlocked(0, 2, true); });
		OpenMap();
		Tap(Scenes.LevelPosition(0, 2));
		Click("UI/UIFormPlay/PlayButton", 1f);
		RunUntil(() => LevelController.Instance != null && UIManager.Instance != null && Form<UIFormNarrator>().IsVisible
			&& Form<UIFormNarrator>().GetComponentsInChildren<Text>().Any(t => t.text == "Pick up the rune and tap it to unleash its power!"), 10f);
		RunUntil(() => GameObject.Find("Level/Tutorial/Tap") != null, 10f);
		var tap = GameObject.Find("Level/Tutorial/Tap");
		// Single throws unless exactly one uncollected currency drop exists, so each call also
		// checks one rune at a time.
		DropItem Rune() { return UnityEngine.Object.FindObjectsOfType<DropItemCurrency>().Single(d => !d.IsCollected); }
		// The tutorial's tap marker sits within 1.5 units of the rune.
		Assert.InRange(Vector2.Distance(tap.transform.position, Rune().transform.position), 0f, 1.5f);
		Tap(Rune().transform.position);
		// Orb index 2 is the one the picked-up rune fills.
		var orb = Form<UIFormGame>().GetOrb(2);
		RunUntil(() => tap.activeSelf && Vector2.Distance(tap.transform.position, orb.transform.position) < 1f, 5f);
		Click("GameUI/UIFormTutorial/DeathAxe", 5f);
		Tap(Rune().transform.position);
		// Picking up the second rune records step 1 of level index 2 as seen.
		RunUntil(() => Prefs.GetHasSeenTutorial(0, 2, 1), 5f);
		RunUntil(() => Form<UIFormGame>().IsVisible && Form<UIFormGame>().IsInputEnabled, 5f);

		// the next play of level 3 goes straight to its waves
		Click("GameUI/UIFormGame/BackButton", 1f);
		// Replaying from pause shows the game UI straight away with no tutorial form, since the
		// step is already seen.
		Click("GameUI/UIFormPause/Replay", 3f);
		Assert.True(Form<UIFormGame>().IsVisible && Form<UIFormGame>().IsInputEnabled);
		Assert.False(Form<UIFormTutorial>().IsVisible);
	}

	[Fact]
	public void J34_J20_SecondLevelPlaysItsCutsceneThenTheWaves_AKillAdvancesAchievementsAndACompletedOnePopsUp()
	{
		// Achievement 0 at 9 means the first kill in the level completes it.
		PlaySecondLevel(() => Prefs.SetAchievementValue(0, 9u));
		var cutscene = CutsceneController.Instance;
		RunUntil(() => cutscene.Current != null, 5f);
		Assert.True(Form<UIFormTutorial>().IsVisible);
		// Redbeard walks in from the left, a Viking from the right; input is off
		RunUntil(() => Hero.transform.position.x < player::Scenes.HeroPosition.x - 1f, 3f);
		float from = Hero.transform.position.x;
		// A throw during the cutscene is refused and he keeps walking right.
		Assert.False(ThrowAlong(player::Scenes.HeroPosition.y));
		Assert.True(Hero.transform.position.x > from);
		// A unit stands in the hero's lane, within 0.01 of his height.
		Assert.Contains(Alive, u => Mathf.Abs(u.transform.position.y - player::Scenes.HeroPosition.y) < 0.01f);

		RunUntil(() => cutscene.Current == null, 10f);
		Assert.False(Form<UIFormTutorial>().IsVisible);
		// When the cutscene ends he stands at his spot, to one decimal.
		Assert.Equal(player::Scenes.HeroPosition.x, Hero.transform.position.x, 1);
		RunUntil(() => Alive.Any(u => u.transform.position.x < 11f));
		Assert.True(ThrowAlong(Alive.OrderBy(u => u.transform.position.x).First().transform.position.y));
		Assert.Equal(1, Game.Instance.Statistics.ThrowCount.Value);
		Assert.Equal(1, Game.Instance.Statistics.TotalKilled.Value);
		// The kill takes achievement 0 from 9 to 10, completing it, and achievement 1 tracks the
		// level's points.
		Assert.Equal(10u, Prefs.GetAchievementValue(0, 0u));
		Assert.Equal((uint)Game.Instance.Statistics.Points.Value, Prefs.GetAchievementValue(1, 0u));
		// One frame lets the completion notification appear.
		Host.Frame();
		Assert.Equal("Axe Master", Text("GameUI/UIFormAchievementNotification/Title"));
		Assert.Equal("Kill 10 enemies (10/10)", Text("GameUI/UIFormAchievementNotification/Description"));
	}

	[Fact]
	public void J35_AfterTheUnlockOnTheMapRateMyAppAsksAndRemembersTheAnswer()
	{
		PlaySecondLevel();
		RunUntil(() => CutsceneController.Instance.Current == null, 10f);
		WinLevel();
		ClaimRewards();
		Click("GameUI/UIFormEndGame/Highscore/Won/Next", 1f);
		// Up to 20 seconds for the map scene to load and the rating prompt to show.
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main && Form<UIFormRateMyApp>().IsVisible, 20f);
		Assert.Equal("Enjoying Redbeard?", Text("UI/UIFormRateMyApp/Rate/Title"));

		Click("UI/UIFormRateMyApp/Rate/Yes", 1f);
		Assert.False(Form<UIFormRateMyApp>().IsVisible);
		// Yes asks for a review with the prompt's title and message.
		Assert.Contains(Prime31.EtceteraAndroid.Calls, c => c.EndsWith("askForReviewNow Enjoying Redbeard? / Please rate us in the store!"));
		// After an answer, no further review prompt is allowed.
		Assert.False(EtceteraHelper.AskForReviewAllowed);
	}

	#endregion
}
