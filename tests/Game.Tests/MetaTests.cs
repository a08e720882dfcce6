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

// Issue 11: the meta game (achievements, daily reward, treasure, settings, tutorials, cutscene, rate-my-app,
// notifications), booted through the Player's scene builders.
public class MetaTests : IDisposable
{
	World world;

	// A returning player who has unlocked level 2 (the daily reward and treasure open then); prefs set before the boot.
	void Boot(Action prefs = null)
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "meta-tests-" + Guid.NewGuid().ToString("N"));
		Prefs.SetLastPlayedLevel(0, 0);
		Prefs.SetLevelUnlocked(0, 1, true);
		if (prefs != null) prefs();
		Prime31.EtceteraAndroid.Notifications.Clear();
		world = World.Start(new Options { Save = Host.PersistentDataPath });
		Host.RunSeconds(6f);
	}

	public void Dispose()
	{
		Host.Reset();
		if (world != null) world.Dispose();
	}

	static T Form<T>() where T : UIForm { return UIManager.Instance.GetForm<T>(); }

	static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	static void Click(string path, float seconds = 1f)
	{
		PointerInput.Click(GameObject.Find(path));
		Host.RunSeconds(seconds);
	}

	static void OpenMap() { Click("UI/UIFormMain/TapToStart", 2f); }

	// Today's daily reward already taken and the treasure just opened: nothing pops up over the map.
	static void NothingDue()
	{
		Prefs.SetDateTime("Reward_Time", DateTime.Now, CPlayerPrefs.EPriority.Important);
		CPlayerPrefs.SetBoolean("Reward_Collected", true, CPlayerPrefs.EPriority.Normal);
		Prefs.SetDateTime("DailyTreasureTime", DateTime.UtcNow, CPlayerPrefs.EPriority.Important);
	}

	[Fact]
	public void J22_DailyRewardGivesTodaysRewardOnce()
	{
		// Yesterday's day 1 was collected: today is day 2 (75 coins, 1 energy).
		Boot(() =>
		{
			Prefs.SetDateTime("Reward_Time", DateTime.Now.AddDays(-1), CPlayerPrefs.EPriority.Important);
			CPlayerPrefs.SetBoolean("Reward_Collected", true, CPlayerPrefs.EPriority.Normal);
			Prefs.SetDateTime("DailyTreasureTime", DateTime.UtcNow, CPlayerPrefs.EPriority.Important);
		});
		OpenMap();
		Assert.True(Form<UIFormNarrator>().IsVisible);
		Click("UI/UIFormNarrator/Tap");
		Assert.True(Form<UIFormDailyReward>().IsVisible);
		Assert.Equal(2, DailyReward.Day);
		int coins = Prefs.GetSoftCurrency();
		Click("UI/UIFormDailyReward/Claim", 3f);
		Assert.Equal(coins + 75, Prefs.GetSoftCurrency());
		Assert.True(DailyReward.Collected);
		Assert.Equal(DateTime.Now.Date, DailyReward.LastOpenTime.Date);

		Click("UI/UIFormDailyReward/Close");
		Click("UI/UIFormMap/DailyChestButton");
		Assert.True(Form<UIFormDailyReward>().IsVisible);
		Assert.False(GameObject.Find("UI/UIFormDailyReward/Claim").GetComponent<Selectable>().IsInteractable());
		Click("UI/UIFormDailyReward/Claim");
		Assert.Equal(coins + 75, Prefs.GetSoftCurrency());
	}

	[Fact]
	public void J23_TreasureChestOpensWhenDueAndSetsTheNextTime()
	{
		Boot(() =>
		{
			NothingDue();
			Prefs.SetDateTime("DailyTreasureTime", DateTime.UtcNow.AddMinutes(-25), CPlayerPrefs.EPriority.Important);
		});
		OpenMap();
		var chest = GameObject.Find("Map/DailyTreasure/Chest");
		Assert.NotNull(chest);
		Click("UI/UIFormNarrator/Tap");
		int coins = Prefs.GetSoftCurrency(), runes = 0;
		for (int i = 0; i < DataStorage.Consumables.Count; i++) runes += Prefs.GetInventoryItem(DataStorage.Consumables.GetAt(i).Id);
		Vector2 p = Camera.main.WorldToScreenPoint(chest.transform.position);
		Host.Touch(0, TouchPhase.Began, p);
		Host.Frame();
		Host.Touch(0, TouchPhase.Ended, p);
		Host.RunSeconds(1f);
		Assert.True(Form<UIFormGift>().IsVisible);
		Assert.True((DateTime.UtcNow - Prefs.GetDateTime("DailyTreasureTime")).TotalMinutes < 1);
		Click("UI/UIFormGift/Chest");
		int runesNow = 0;
		for (int i = 0; i < DataStorage.Consumables.Count; i++) runesNow += Prefs.GetInventoryItem(DataStorage.Consumables.GetAt(i).Id);
		Assert.True(Prefs.GetSoftCurrency() == coins + 100 || runesNow == runes + 1);
		Host.RunSeconds(4f);
		Assert.False(Form<UIFormGift>().IsVisible);
		Assert.Null(GameObject.Find("Map/DailyTreasure/Chest"));
	}

	[Fact]
	public void J30_SettingsChangeVolumeNotificationsAndLanguage()
	{
		Boot(NothingDue);
		OpenMap();
		Click("UI/UIFormMap/SettingsButton");
		Assert.Equal(1f, Prefs.GetVolume(EAudioType.Music));
		PointerInput.Drag(GameObject.Find("UI/UIFormSettings/Music"), Vector2.zero, new Vector2(-100f, 0f), 5);
		PointerInput.Drag(GameObject.Find("UI/UIFormSettings/Sfx"), Vector2.zero, new Vector2(-200f, 0f), 5);
		Host.Frame();
		Assert.Equal(0.5f, Prefs.GetVolume(EAudioType.Music), 3);
		Assert.Equal(0f, Prefs.GetVolume(EAudioType.SFX), 3);
		Assert.Equal(0.5f, GameObject.Find("Game/UIAudioController/Music/_musicSource").GetComponent<AudioSource>().volume, 3);

		Click("UI/UIFormSettings/Notifications");
		Assert.False(Prefs.GetNotificationsEnabled());

		Click("UI/UIFormSettings/NextLanguage");
		Assert.Equal(ELanguage.German, Prefs.GetLanguage());
		Assert.Equal("Einstellungen", Text("UI/UIFormSettings/Title"));
		Assert.Equal("Musik", Text("UI/UIFormSettings/Music/Text"));
	}

	[Fact]
	public void J20_AchievementsListAndClaimOnce()
	{
		Boot(() => { NothingDue(); Prefs.SetAchievementValue(0, 10u); });
		OpenMap();
		Click("UI/UIFormMap/AchievementsButton");
		Assert.True(Form<UIFormAchievements>().IsVisible);
		var entries = GameObject.Find("UI/UIFormAchievements/Scroll/Content").GetComponentsInChildren<UIAchievement>();
		Assert.Equal(4, entries.Length);
		Assert.Equal("Axe Master", entries[0].transform.Find("Title").GetComponent<Text>().text);
		Assert.Equal("Kill 10 enemies (10/10)", entries[0].transform.Find("Description").GetComponent<Text>().text);
		int coins = Prefs.GetSoftCurrency();
		var claim = entries[0].transform.Find("Buttons/Claim").gameObject;
		PointerInput.Click(claim);
		Host.RunSeconds(4f);
		Assert.Equal(coins + 25, Prefs.GetSoftCurrency());
		Assert.Equal(1u, Prefs.GetAchievementLevel(0, 0u));
		Assert.Equal("Kill 50 enemies (0/50)", entries[0].transform.Find("Description").GetComponent<Text>().text);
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
		// Energy full: the daily reward reminder, at noon after the next midnight.
		Host.Pause(true);
		Host.Frame();
		var daily = Assert.Single(notifications);
		Assert.Equal(2, daily.id);
		Assert.Equal("Daily reward", daily.title);
		Assert.Equal(DateTime.Today.AddDays(1).AddHours(12), daily.fireTime, TimeSpan.FromSeconds(5));
		Host.Pause(false);
		Host.Frame();
		Assert.Empty(notifications);

		// One energy spent: also "energy full" when it has grown back.
		Energy.Instance.UseEnergy();
		Host.Pause(true);
		Host.Frame();
		var energy = notifications.Find(n => n.id == 1);
		Assert.Equal("Energy is full", energy.title);
		Assert.Equal(DateTime.Now.AddSeconds(DataStorage.Configuration.EnergyRegenerationTime), energy.fireTime, TimeSpan.FromSeconds(5));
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
			Prefs.SetEnergyCount(0);
			Prefs.SetDateTime("Energy_Time", DateTime.UtcNow, CPlayerPrefs.EPriority.Important);
		});
		OpenMap();
		Click("UI/EnergyBar/EnergyButton");
		Assert.True(Form<UIFormShopEnergy>().IsVisible);
		Assert.True(Form<UIFormNarrator>().IsVisible);
		Assert.Equal("Out of energy? Have this refill on me!", Text("UI/UIFormNarrator/pivotTransform/Tutorial(Clone)/Text"));
	}
}
