/*
 * Exercises the backend-backed features, namely data patching, account linking and merge,
 * leaderboards, friend icons on the map, gifts, invites, game-service achievements, analytics and
 * time sync, against the server World starts. Unlike MetaTests, each test keeps one save folder
 * across all of its Start calls, so a second Start continues the same save. Start disposes the old
 * world and resets the Host before setting the path and starting; Boot then walks to the map
 * through ToMap. Most checks read the call and event lists that the plugin bindings record.
 */
extern alias player;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Options = player::Options;
using World = player::World;

// The backend and social jobs, played as the Player joins them, against World's own backend stand-in
// (user 1001 with friends Astrid 2001 at level 3 and Bjorn 2002 at level 2, a gift from each).
public class SocialTests : GameSession
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own folder; StartSignedInAgain
	/// replaces it with a passed-in path.
	/// </summary>
	private string save = Path.Combine(Path.GetTempPath(), "social-tests-" + Guid.NewGuid().ToString("N"));

	// A returning player starts the game: boot, splash, title screen (tapped), map.
	private void Boot(string patch = null, int port = 0)
	{
		Start(patch, port);
		ToMap();
	}

	private void Start(string patch = null, int port = 0)
	{
		world?.Dispose();
		Host.Reset();
		Host.PersistentDataPath = save;
		Prefs.SetLastPlayedLevel(0, 0);
		// Patch and backend port go straight into the options; port 0 is the default.
		world = World.Start(new Options { Save = save, Patch = patch, BackendPort = port });
	}

	private static void ToMap()
	{
		Host.RunSeconds(6f);
		Click("UI/UIFormMain/TapToStart");
		Host.RunSeconds(2f);
	}

	private static bool Active(string path)
	{
		// Returns false for a missing object as well as an inactive one, so it never throws on a
		// missing path.
		var go = GameObject.Find(path);
		return go != null && go.activeInHierarchy;
	}

	private static string[] Texts(string path)
	{
		// Throws if the path isn't found; the texts come back in GetComponentsInChildren order,
		// parents before children.
		return Array.ConvertAll(GameObject.Find(path).GetComponentsInChildren<Text>(), t => t.text);
	}

	private static void Connect()
	{
		Click("UI/UIFormMap/FacebookButton");
		// Waits until the backend is logged in and the login flow has finished, then two seconds
		// for follow-up screens.
		RunUntil(() => WebBackendHandler.Instance.IsLoggedIn && !FacebookLoginHandler.Instance.IsLoggingIn);
		Host.RunSeconds(2f);
	}

	private static void OpenLevelCard(int levelIndex)
	{
		var at = player::Scenes.LevelPosition(0, levelIndex);
		// The tap is sent as a world-coordinate command string to the player program.
		player::Program.Execute("wtap " + at.x + " " + at.y);
		Host.RunSeconds(2f);
	}

	// Level 1 from its card, won with three throws, its rewards claimed.
	private static void WinLevelOne()
	{
		OpenLevelCard(0);
		Click("UI/UIFormPlay/PlayButton");
		PassTutorial();
		RunUntil(() => Alive.Length == 3);
		// Lanes 3, 4 and 1 are where level 1's three units stand.
		foreach (int lane in new[] { 3, 4, 1 }) ThrowAlong(LaneY(lane));
		ClaimRewards();
		Host.RunSeconds(2f);
	}

	[Fact]
	public void J02_NewerDataFilesAreDownloadedCheckedAndUsedOnce()
	{
		string patch = save + "-patch";
		Directory.CreateDirectory(patch);
		// The patched Configuration.txt copies the game's own file with the start currency changed
		// from 250 to 777; if that text isn't found, nothing changes and the 777 check fails.
		File.WriteAllText(Path.Combine(patch, "Configuration.txt"), File.ReadAllText(Path.Combine(Host.DataPath, "Data", "Configuration.txt"))
			.Replace("\"_defaultStartCurrency\": { \"_softPrice\": 250 }", "\"_defaultStartCurrency\": { \"_softPrice\": 777 }"));
		Start(patch);
		var text = LoadingScreenStart.Instance.GetComponentInChildren<Text>();
		bool counted = false;
		// The |= latches that the loading text showed a 1-of-1 download on some frame, while
		// polling goes on until the leaderboard exists.
		RunUntil(() => (counted |= text.text == "Downloading 1/1") && Leaderboard.Instance != null);
		ToMap();
		Assert.Equal(new[] { "777" }, Texts("UI/UIFormBase/CurrencyButton"));

		// Booting again with the same save and the server's port finds the file already recorded,
		// so nothing is left to download and the patched value still applies.
		Boot(patch, new Uri(world.Server.Url).Port);
		Assert.True(WebBackendFileHistory.Instance.HasDownloadList);
		Assert.Equal(0, WebBackendFileHistory.Instance.FilesToDownload);
		Assert.Equal(new[] { "777" }, Texts("UI/UIFormBase/CurrencyButton"));
	}

	[Fact]
	public void J24_ConnectMergesProgressBothWaysAndAnExpiredTokenReturnsToTheLocalGame()
	{
		Boot();
		var level1 = DataStorage.Worlds.Get(0).Get(0);
		level1.SetPoints(500);
		level1.SetStars(1);
		DataStorage.Achievements.Get(0).SetValue(5);
		// The server holds 900 points and 2 stars on level index 1 for user 1001 before the merge.
		world.Server.SetPoints(1001, 0, 1, 900, 2, false);
		world.Server.SetAchievement(1001, 1, 2000);

		Connect();
		Assert.Equal(1001, Prefs.GetFacebookId());
		Assert.False(Active("UI/UIFormMap/FacebookButton"));
		Assert.True(Active("UI/UIFormMap/SocialGiftsButton"));
		// Merging goes both ways: local points and achievement values reach the server, and the
		// server's level and achievement come down.
		Assert.Equal(500, world.Server.GetPoints(1001, 0, 0));
		Assert.Equal(5u, world.Server.GetAchievement(1001, 0));
		Assert.Equal(900, DataStorage.Worlds.Get(0).Get(1).Points);
		Assert.True(DataStorage.Worlds.Get(0).Get(1).IsUnlocked);
		Assert.Equal(2000u, DataStorage.Achievements.Get(1).CurrentTotalValue);
		// The first connect grants a login reward that unlocks the configured equipment.
		Click("UI/UIFormLoginReward/ClaimButton");
		Assert.True(DataStorage.Equipment.Get(DataStorage.Configuration.LoginRewardEquipmentId).IsUnlocked);
		Assert.False(Active("UI/UIFormLoginReward"));

		// With the token expired, the next backend request from opening a card signs the player
		// out while keeping merged local progress.
		player::Social.ExpireToken();
		OpenLevelCard(0);
		RunUntil(() => !WebBackendHandler.Instance.IsLoggedIn);
		Host.Frame();
		Assert.Equal(0, Prefs.GetFacebookId());
		Assert.True(Active("UI/UIFormMap/FacebookButton"));
		Assert.False(Active("UI/UIFormMap/SocialGiftsButton"));
		Assert.Equal(900, DataStorage.Worlds.Get(0).Get(1).Points);
		Click("UI/UIFormPlay/BackButton");
		Connect();
		// Connecting again does not offer the login reward a second time.
		Assert.False(Active("UI/UIFormLoginReward"));
	}

	[Fact]
	public void J25_J26_TheLevelCardShowsConnectWhileSignedOutThenTheFriendsPoints_TheMapTheirPlaces()
	{
		Boot();
		OpenLevelCard(0);
		Assert.True(Active("UI/UIFormPlay/FacebookButton"));
		Click("UI/UIFormPlay/BackButton");
		Connect();
		OpenLevelCard(0);
		Assert.False(Active("UI/UIFormPlay/FacebookButton"));
		var board = Texts("UI/UIFormPlay/Leaderboard/Rows");
		// Rows come as name, formatted points and "pts", highest score first.
		Assert.Equal(new[] { "Astrid", "1,200", "pts", "Bjorn", "800", "pts" }, board.Take(6));

		var icons = GameObject.Find("Map/PlayerIcons").GetComponentsInChildren<MapPlayerIcon>().Where(i => !i.IsPlayer).ToArray();
		Assert.Equal(2, icons.Length);
		foreach (var icon in icons)
			Assert.Equal((Vector3)player::Scenes.LevelPosition(0, icon.Id == 2001 ? 2 : 1), icon.transform.position);

		WinLevelOne();
		// Signed in, the end screen offers no connect button.
		Assert.False(Active("GameUI/UIFormEndGame/Highscore/FacebookButton"));
		int points = DataStorage.Worlds.Get(0).Get(0).Points;
		Assert.True(points > 0);
		Assert.Equal(points, world.Server.GetPoints(1001, 0, 0));
		Click("GameUI/UIFormEndGame/Highscore/Won/Next");
		Host.RunSeconds(4f);
		OpenLevelCard(0);
		// The player's row sits between the friends by score, with points formatted as "#,##0".
		Assert.Equal(new[] { "Astrid", "1,200", "pts", "You", points.ToString("#,##0"), "pts", "Bjorn", "800", "pts" },
			Texts("UI/UIFormPlay/Leaderboard/Rows"));
		// A friend's new score, with the places unchanged, shows at the card's next opening.
		Click("UI/UIFormPlay/BackButton");
		world.Server.SetPoints(2001, 0, 0, 1300, 3, false);
		OpenLevelCard(0);
		Assert.Equal(new[] { "Astrid", "1,300", "pts", "You", points.ToString("#,##0"), "pts" }, Texts("UI/UIFormPlay/Leaderboard/Rows").Take(6));

		// The next start of this signed-in save, as a new process with the backend on another port: the friends come from
		// this run's backend once the data is loaded, and stand on the map.
		AsNewProcess(nameof(StartSignedInAgain), save);
	}

	void StartSignedInAgain(string save)
	{
		// Taking the passed-in path makes Start reuse the first process's save.
		this.save = save;
		Start();
		string images = world.Server.Url + "/Images/";
		// Image URLs under this run's server prove the friend list was refreshed from the new
		// backend.
		RunUntil(() => Friends.Instance != null && Friends.Instance.Count == 2 && Friends.Instance.List.Entries.All(f => f.Image.StartsWith(images)));
		ToMap();
		RunUntil(() => GameObject.Find("Map/PlayerIcons").GetComponentsInChildren<MapPlayerIcon>().Count(i => !i.IsPlayer) == 2, 15f);
	}

	[Fact]
	public void J27_GiftsAreClaimedOnceAndSentThenTheTimerRuns()
	{
		Boot();
		Connect();
		Click("UI/UIFormMap/SocialGiftsButton");
		Host.RunSeconds(1f);
		int coins = Prefs.GetSoftCurrency();
		// Claiming one of the two gifts pays 25 coins and leaves one.
		Click("UI/UIFormShopSocialGifts/Content/SocialGiftClaim(Clone)/ClaimButton");
		Host.RunSeconds(2f);
		Assert.Equal(coins + 25, Prefs.GetSoftCurrency());
		Assert.Single(GiftReward.Instance.Gifts);
		// Fetching again must not bring back the claimed gift.
		GiftReward.Instance.FetchGifts();
		Host.RunSeconds(1f);
		Assert.Single(GiftReward.Instance.Gifts);

		Click("UI/UIFormShopSocialGifts/SendGift/SendButton");
		Host.RunSeconds(1f);
		Click("UI/UIFormFriendsInviter/SendButton");
		Host.RunSeconds(1f);
		// The send dialog targets both friends' ids.
		Assert.Equal("showGameRequestDialog Here's a present!|Come open your gift!|2002,2001", Prime31.FacebookCombo.Calls.Last());
		Assert.Contains("logEvent SocialGift_Sent", Prime31.FlurryAnalytics.Events);
		Assert.False(GameObject.Find("UI/UIFormShopSocialGifts/SendGift").GetComponent<Button>().interactable);
		// After sending, the button is disabled and the timer starts near 86400 seconds, one day,
		// less whatever time has passed.
		Assert.InRange(GiftReward.Instance.GetTimeTillNextSend().TotalSeconds, 86000, 86400);
	}

	[Fact]
	public void J28_InviteOpensTheAppInviteDialogWithTheGamesLinkAndImage()
	{
		Boot();
		OpenLevelCard(0);
		Click("UI/UIFormPlay/InviteButton");
		// The invite call carries the game's configured app link and preview image.
		Assert.Equal("showAppInviteDialog https://fb.me/APP_LINK_ID https://images.example/invite_preview.jpg", Prime31.FacebookCombo.Calls.Last());
	}

	[Fact]
	public void J21_PlayGamesSignInThenEarnedAchievementsAreReported()
	{
		Boot();
		GameServices.Logout();
		// Starting signed out with no recorded unlocks makes the report below the only one.
		Prime31.PlayGameServices.UnlockedAchievements.Clear();
		Click("UI/UIFormMap/AchievementsButton");
		Host.RunSeconds(1f);
		// One click signs in and the button's label changes to Achievements.
		Click("UI/UIFormAchievements/GameServices/Button");
		Assert.True(GameServices.IsPlayerAuthenticated);
		Assert.True(Prefs.GetIsLoggedInToGameService());
		Assert.Equal(new[] { "Achievements" }, Texts("UI/UIFormAchievements/GameServices/Button"));

		var kills = DataStorage.Achievements.Get(0);
		kills.SetValue(10);
		Assert.True(kills.Collect());
		// Collecting the completed first tier reports its id to the game service.
		Assert.Equal(new[] { "ach_kills_1" }, Prime31.PlayGameServices.UnlockedAchievements);
	}

	[Fact]
	public void J38_J39_SessionAndPurchaseEventsReachFlurryAndTune()
	{
		Prime31.FlurryAnalytics.Events.Clear();
		// Cleared before the boot so only this run's events are checked.
		MATSDK.MATBinding.Calls.Clear();
		Boot();
		Assert.Contains("startSession flurry-android-key", Prime31.FlurryAnalytics.Events);
		// Boot sends exactly these three calls, in this order.
		Assert.Equal(new[] { "Init tune-ad-id", "AutomateIapEventMeasurement True", "MeasureSession" }, MATSDK.MATBinding.Calls);

		IAPManager.Instance.FetchProducts("coins_small");
		Host.Run(2);
		IAPManager.Instance.BuyProduct("coins_small");
		// An unapproved purchase adds no measurement call, so the count stays at 3.
		Assert.Equal(3, MATSDK.MATBinding.Calls.Count);
		IAP.TestApproveNextPurchase("coins_small");
		IAPManager.Instance.BuyProduct("coins_small");
		// The approved purchase is measured with product ids, price and currency.
		Assert.Equal("MeasureEvent purchase [coins_small,coins_small,$0.99,USD]", MATSDK.MATBinding.Calls[3]);

		WinLevelOne();
		var events = Prime31.FlurryAnalytics.Events;
		// If Completed were missing its index would be -1 and this fails; the next check covers a
		// missing Started, whose -1 would otherwise pass.
		Assert.True(events.IndexOf("logEvent Level_Started {Level=0000}") < events.IndexOf("logEvent Level_Completed {Level=0000}"));
		Assert.Contains("logEvent Level_Started {Level=0000}", events);
	}

	[Fact]
	public void J37_NtpTimeComesFromTheStandInAndFailsWithoutIt()
	{
		Start();
		var answers = new List<(bool, DateTime)>();
		NTPTime.Instance.onUpdate += (ok, time) => { lock (answers) answers.Add((ok, time)); };
		RunUntil(() => answers.Count == 1);
		Assert.True(answers[0].Item1);
		// The first answer succeeds within five seconds of the local clock.
		Assert.InRange((answers[0].Item2 - DateTime.UtcNow).TotalSeconds, -5, 5);

		// With the time server gone, a pause and resume lead to a third answer, which reports
		// failure and leaves no time.
		world.Ntp.Dispose();
		Host.Pause(true);
		Host.Pause(false);
		RunUntil(() => answers.Count == 3);
		Assert.False(answers[2].Item1);
		Assert.False(NTPTime.Instance.HasTime);
		Host.RunSeconds(1f);
	}
}
