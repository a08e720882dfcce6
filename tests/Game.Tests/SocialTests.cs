extern alias player;
using System;
using System.Collections.Generic;
using System.IO;
using Backend;
using UnityEngine;
using Xunit;
using World = player::World;
using Options = player::Options;

// The backend and social jobs, run as the Player joins them: the Start scene's managers against World's own backend.
public class SocialTests : IDisposable
{
	private readonly string save = Path.Combine(Path.GetTempPath(), "game-social-" + Guid.NewGuid().ToString("N"));
	private World world;

	private World Start(string patch = null, int port = 0, bool firstPlay = false)
	{
		world?.Dispose();
		Host.Reset();
		Host.PersistentDataPath = save;
		if (!firstPlay) Prefs.SetLastPlayedLevel(0, 0);
		return world = World.Start(new Options { Save = save, Patch = patch, BackendPort = port });
	}

	public void Dispose()
	{
		world?.Dispose();
	}

	private static void Until(Func<bool> done, int frames = 900)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			Host.Frame();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(done());
	}

	[Fact]
	public void J37_NtpTimeComesFromTheStandInAndFailsWithoutIt()
	{
		Start();
		var answers = new List<(bool, DateTime)>();
		NTPTime.Instance.onUpdate += (ok, time) => { lock (answers) answers.Add((ok, time)); };
		Until(() => answers.Count == 1);
		Assert.True(answers[0].Item1);
		Assert.InRange((answers[0].Item2 - DateTime.UtcNow).TotalSeconds, -5, 5);

		world.Ntp.Dispose();
		Host.Pause(true);
		Host.Pause(false);
		Until(() => answers.Count == 3);
		Assert.False(answers[2].Item1);
		Assert.False(NTPTime.Instance.HasTime);
		Host.Run(10);
	}

	[Fact]
	public void J02_NewerDataFilesAreDownloadedCheckedAndUsedOnce()
	{
		string patch = Path.Combine(save, "..", Path.GetFileName(save) + "-patch");
		Directory.CreateDirectory(patch);
		File.WriteAllText(Path.Combine(patch, "Configuration.txt"), File.ReadAllText(Path.Combine(Host.DataPath, "Data", "Configuration.txt"))
			.Replace("\"_secondsBetweenGiftSend\": 86400", "\"_secondsBetweenGiftSend\": 60"));
		Start(patch);
		var files = WebBackendFileHistory.Instance;
		var text = LoadingScreenStart.Instance.GetComponentInChildren<UnityEngine.UI.Text>();
		bool counted = false;
		Until(() => (counted |= text.text == "Downloading 1/1") && Leaderboard.Instance != null);
		Assert.Equal(60, DataStorage.Configuration.SecondsBetweenGiftSend);

		int port = new Uri(world.Server.Url).Port;
		Start(patch, port);
		files = WebBackendFileHistory.Instance;
		Until(() => files.HasDownloadList && !files.IsUpdatingFiles);
		Assert.Equal(0, files.FilesToDownload);
		Started();
		Assert.Equal(60, DataStorage.Configuration.SecondsBetweenGiftSend);
	}

	// The Start scene has done its work: data loaded, Starter's managers made and started.
	private static void Started()
	{
		Until(() => DataStorage.IsLoaded && Leaderboard.Instance != null);
		Host.Run(2);
	}

	[Fact]
	public void J24_ConnectMergesProgressAndAchievementsBothWaysAndAnExpiredTokenLogsOut()
	{
		Start();
		Started();
		var level0 = DataStorage.Worlds.Get(0).Get(0);
		level0.SetPoints(500);
		level0.SetStars(1);
		DataStorage.Achievements.Get(0).SetValue(5);
		world.Server.SetPoints(1001, 0, 1, 900, 2, false);
		world.Server.SetAchievement(1001, 1, 2000);

		bool? done = null;
		FacebookLoginHandler.Instance.onLoginProcessCompleted += ok => done = ok;
		FacebookLoginHandler.Instance.Login();
		Until(() => done == true);
		Host.Run(10);
		Assert.True(WebBackendHandler.Instance.IsLoggedIn);
		Assert.Equal(1001, Prefs.GetFacebookId());
		Assert.Equal(500, world.Server.GetPoints(1001, 0, 0));
		Assert.Equal(5u, world.Server.GetAchievement(1001, 0));
		Assert.Equal(900, DataStorage.Worlds.Get(0).Get(1).Points);
		Assert.Equal(2000u, DataStorage.Achievements.Get(1).CurrentTotalValue);

		world.Server.AddUser(1001, "Player", string.Empty, string.Empty);
		Leaderboard.Instance.Fetch(0, 0);
		Until(() => !WebBackendHandler.Instance.IsLoggedIn);
		Assert.Equal(0, Prefs.GetFacebookId());
		Assert.Equal(900, DataStorage.Worlds.Get(0).Get(1).Points);
	}

	[Fact]
	public void J21_PlayGamesLoginReportsTheEarnedAchievements()
	{
		Start();
		Started();
		GameServices.Logout();
		Prime31.PlayGameServices.UnlockedAchievements.Clear();
		var kills = DataStorage.Achievements.Get(0);
		kills.SetValue(10);
		Assert.True(kills.Collect());
		Assert.Empty(Prime31.PlayGameServices.UnlockedAchievements);

		GameServices.Login();
		Assert.True(GameServices.IsPlayerAuthenticated);
		Assert.True(Prefs.GetIsLoggedInToGameService());
		Assert.Equal(new[] { "ach_kills_1" }, Prime31.PlayGameServices.UnlockedAchievements);
		var won = DataStorage.Achievements.Get(2);
		won.SetValue(1);
		won.Collect();
		Assert.Contains("ach_won_1", Prime31.PlayGameServices.UnlockedAchievements);
	}

	[Fact]
	public void J38_J39_SessionAndPurchaseEventsReachFlurryAndTune()
	{
		Prime31.FlurryAnalytics.Events.Clear();
		MATSDK.MATBinding.Calls.Clear();
		Start();
		Started();
		Assert.Contains("startSession flurry-android-key", Prime31.FlurryAnalytics.Events);
		Assert.Equal(new[] { "Init tune-ad-id", "AutomateIapEventMeasurement True", "MeasureSession" }, MATSDK.MATBinding.Calls);

		IAPManager.Instance.FetchProducts("coins_small");
		IAPManager.Instance.BuyProduct("coins_small");
		Assert.Equal(3, MATSDK.MATBinding.Calls.Count);
		IAP.TestApproveNextPurchase("coins_small");
		IAPManager.Instance.BuyProduct("coins_small");
		Assert.Equal("MeasureEvent purchase [coins_small,coins_small,$0.99,USD]", MATSDK.MATBinding.Calls[3]);
	}

	private static void Login()
	{
		bool? done = null;
		FacebookLoginHandler.Instance.onLoginProcessCompleted += ok => done = ok;
		FacebookLoginHandler.Instance.Login();
		Until(() => done == true);
	}

	[Fact]
	public void J25_J26_FriendsPointsAndPlacesComeFromTheBackend()
	{
		Start();
		Started();
		bool updated = false, fetched = false;
		Friends.Instance.onUpdated += () => updated = true;
		Leaderboard.Instance.onGetLeaderboardComplete += (w, l, ok) => fetched = ok;
		Login();
		Leaderboard.Instance.Fetch(0, 0);
		Until(() => updated && fetched);
		var board = Leaderboard.Instance.GetEntry(0, 0).Entries;
		Assert.Equal(new[] { "Astrid", "Bjorn" }, Array.ConvertAll(board, e => e.Name));
		Assert.Equal(new[] { 1200, 800 }, Array.ConvertAll(board, e => e.Points));
		var astrid = Friends.Instance.List.GetFriend(2001);
		Assert.Equal(2, astrid.LevelId);
		Assert.True(astrid.ExistsImage());
	}
}
