/*
 * Runs whole player journeys through the real game started by World.Start. Steps click UI objects
 * by hierarchy path and then check prefs, energy, store and ad calls. xUnit makes a new instance
 * per test, so save starts null and each test gets its own temp folder. Boot resets Host, disposes
 * any earlier world and reuses that folder. A second Boot in one test therefore reloads what the
 * first left saved.
 */
extern alias player;
using System;
using System.IO;
using Heyzap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Options = player::Options;
using Scenes = player::Scenes;
using World = player::World;

// Energy, store, ads, runes and the character shop, booted through the Player's scene builders.
public class EconomyTests : GameSession
{
	string save;

	// A returning player (level 1 played) starts the game; 'before' sets saved values first.
	void Boot(Action before = null, string patch = null)
	{
		Host.Reset();
		if (world != null) world.Dispose();
		// The first Boot picks a new folder and later Boots in the same test keep it.
		Host.PersistentDataPath = save = save ?? Path.Combine(Path.GetTempPath(), "economy-tests-" + Guid.NewGuid().ToString("N"));
		Prefs.SetLastPlayedLevel(0, 0);
		// before runs after Host.Reset and before World.Start, so the prefs it writes are the ones
		// the new world loads.
		if (before != null) before();
		world = World.Start(new Options { Save = save, Patch = patch });
		Host.RunSeconds(6f);
		Click("UI/UIFormMain/TapToStart", 1f);
		Host.RunSeconds(1f);
	}

	[Fact]
	public void J13_EnergyAtZeroOpensTheShop_FreeRefillOnce_ThenForCoins_AndRegenerates()
	{
		// With energy at 0 and the regeneration time stamped now, nothing has come back when Play
		// is pressed.
		Boot(() => { Prefs.SetEnergyCount(0); Prefs.SetDateTime("Energy_Time", DateTime.UtcNow, CPlayerPrefs.EPriority.Important); });
		Tap(Scenes.LevelPosition(0, 0));
		Click("UI/UIFormPlay/PlayButton", 1f);
		Assert.Equal(0, Energy.Instance.Value);
		Assert.True(Form<UIFormShopEnergy>().IsVisible);
		Assert.True(GameObject.Find("UI/UIFormShopEnergy/Refill/Free") != null);

		Click("UI/UIFormShopEnergy/Refill/Buy", 1f);
		// The free refill brings energy to 5, leaves the 250 starting coins alone and counts one
		// free refill.
		Assert.Equal((5, 250, 1), (Energy.Instance.Value, Prefs.GetSoftCurrency(), Prefs.GetFreeEnergyCount()));
		Assert.False(Form<UIFormShopEnergy>().IsVisible);

		// Two levels played (the Play button spends with UseEnergy), then a refill for coins.
		Energy.Instance.UseEnergy();
		Energy.Instance.UseEnergy();
		Click("UI/EnergyBar/EnergyButton", 1f);
		Assert.Equal("100", Text("UI/UIFormShopEnergy/Refill/Price"));
		Click("UI/UIFormShopEnergy/Refill/Buy", 1f);
		Assert.Equal("100", Text("UI/UIFormBuyConfirmation/Price"));
		Click("UI/UIFormBuyConfirmation/Yes", 1f);
		// After two uses energy is 3. The paid refill costs 100, so coins go from 250 to 150 and
		// energy returns to 5 after the confirmation.
		Assert.Equal((5, 150), (Energy.Instance.Value, Prefs.GetSoftCurrency()));

		// Too few coins: refused, the coin shop opens instead.
		Energy.Instance.UseEnergy();
		Prefs.RemoveSoftCurrency(100);
		Click("UI/EnergyBar/EnergyButton", 1f);
		Click("UI/UIFormShopEnergy/Refill/Buy", 1f);
		Assert.True(Form<UIFormShopIAP>().IsVisible);
		Assert.False(Form<UIFormBuyConfirmation>().IsVisible);
		// One more use leaves 4 energy, and 150 - 100 leaves 50 coins, below the 100 price. Buy
		// opens the coin shop instead of the confirmation, and neither value changes.
		Assert.Equal((4, 50), (Energy.Instance.Value, Prefs.GetSoftCurrency()));

		// Back five minutes later: one energy has come back.
		Boot(() => Prefs.SetDateTime("Energy_Time", DateTime.UtcNow.AddSeconds(-DataStorage.Configuration.EnergyRegenerationTime - 10), CPlayerPrefs.EPriority.Important));
		Assert.Equal(5, Energy.Instance.Value);
	}

	[Fact]
	public void J14_StoreListsProducts_PurchaseUnpaidFails_ApprovedOneCreditsOnce()
	{
		Boot();
		Assert.NotNull(IAPManager.Instance.GetComponentInChildren<IAPAndroid>());
		Click("UI/UIFormBase/CurrencyButton", 1f);
		Assert.Equal("500\nBag of Coins", Text("UI/UIFormShopIAP/Products/coins_small/Title"));
		Assert.Equal(("1000\nStarter Pack", "3\nLightning", "3\nIce"), (Text("UI/UIFormShopIAP/Products/starter_pack/Title"),
			Text("UI/UIFormShopIAP/Products/starter_pack/Rune0"), Text("UI/UIFormShopIAP/Products/starter_pack/Rune1")));
		Assert.Equal(("Energy Pack", "$0.99 USD"), (Text("UI/UIFormShopIAP/Products/energy_pack/Title"), Text("UI/UIFormShopIAP/Products/energy_pack/Price")));

		Click("UI/UIFormShopIAP/Products/coins_small/Buy", 1f);
		// Without an approval the purchase is not paid: coins stay at 250 and the wait form shows
		// the failure.
		Assert.Equal(250, Prefs.GetSoftCurrency());
		Assert.Equal("The purchase failed.", Text("UI/UIFormPleaseWait/TextOnly/Text"));
		Click("UI/UIFormPleaseWait/Close", 1f);

		IAP.TestApproveNextPurchase("starter_pack");
		Click("UI/UIFormShopIAP/Products/starter_pack/Buy", 1f);
		// The starter pack gives 250 + 1000 coins, three of inventory item 1 and an energy maximum
		// of 7.
		Assert.Equal((1250, 3, 7), (Prefs.GetSoftCurrency(), Prefs.GetInventoryItem(1), Energy.Instance.Maximum));
		Assert.True(Prefs.GetHasBoughtProduct("starter_pack"));
		Assert.False(Form<UIFormShopIAP>().IsVisible);
		Click("UI/UIFormBase/CurrencyButton", 1f);
		// Once bought, the starter pack is no longer listed. The approval covered one purchase
		// only, so the next coins_small buy adds nothing.
		Assert.Null(GameObject.Find("UI/UIFormShopIAP/Products/starter_pack"));
		Click("UI/UIFormShopIAP/Products/coins_small/Buy", 1f);
		Assert.Equal(1250, Prefs.GetSoftCurrency());
	}

	[Fact]
	public void J15_J16_RewardVideoGivesEnergyThenCoolsDown_StartupInterstitialShows()
	{
		// The calls are cleared before Boot so the check sees only this start's ad calls.
		HeyzapAds.Calls.Clear();
		Boot(() => Prefs.SetFirstOpened(DateTime.UtcNow.AddHours(-1)));
		Assert.Contains("HZInterstitialAd.Show", HeyzapAds.Calls);

		Click("UI/EnergyBar/EnergyButton", 1f);
		// Click's result is asserted, true here and false during the cooldown below. The video
		// adds one energy, giving 6.
		Assert.True(Click("UI/UIFormShopEnergy/Video/Watch", 1f));
		Host.RunSeconds(2f);
		Assert.Equal(6, Energy.Instance.Value);
		Click("UI/EnergyBar/EnergyButton", 1f);
		Assert.False(Click("UI/UIFormShopEnergy/Video/Watch", 1f));
		// Right after the video the cooldown reads 0:10:00, or 0:09:xx once a second has passed.
		Assert.Matches(@"^0:(10:00|09:\d\d)$", Text("UI/UIFormShopEnergy/Video/Cooldown"));

		// The last video time moves 11 minutes back, past the ten-minute cooldown. Two frames run
		// before Watch is tried again.
		Prefs.SetLastRewardVideoTime("energy", DateTime.UtcNow.AddMinutes(-11));
		Host.Run(2);
		Assert.True(Click("UI/UIFormShopEnergy/Video/Watch", 1f));
		Host.RunSeconds(2f);
		Assert.Equal(7, Energy.Instance.Value);
	}

	static AiControls[] Units(Func<AiControls, bool> which)
	{
		// FindObjectsOfType returns only active AiControls, which are then filtered by which.
		return Array.FindAll(UnityEngine.Object.FindObjectsOfType<AiControls>(), a => which(a));
	}

	[Fact]
	public void J18_OrbsFireTheirRunes_AnEmptyOrbOpensTheRuneShop()
	{
		Boot(() => { Prefs.SetConsumableUnlocked(1); Prefs.SetInventoryItems(1, 1); });
		Tap(Scenes.LevelPosition(0, 0));
		Click("UI/UIFormPlay/PlayButton", 1f);
		PassTutorial();
		Host.RunSeconds(1f);
		// Waits until three living units are on screen so the orbs have targets.
		RunUntil(() => Units(a => a.State == AiControls.EState.Alive && a.Controller.Animator.IsOnScreen).Length == 3);

		// Ice: the three units are frozen in their blocks until the ice melts.
		Click("GameUI/UIFormGame/Orbs/Background/Ice", 1f);
		Assert.Equal(0, Prefs.GetInventoryItem(1));
		// Using the single Ice rune empties item 1 and affects all three units.
		Assert.Equal(3, Units(a => a.IsAffectedByPower).Length);
		RunUntil(() => Units(a => a.IsAffectedByPower).Length == 0, 6f);

		// Lightning: none left, so the rune shop opens (the level waits); one bought for 50 coins.
		Click("GameUI/UIFormGame/Orbs/Background/Lightning", 1f);
		Assert.True(Form<UIFormConsumables>().IsVisible);
		Assert.Equal(EPlayState.Paused, LevelController.Instance.PlayState);
		Click("GameUI/UIFormConsumables/Content/Lightning", 1f);
		// Coins go from 250 to 200 (250 - 50), and one lightning, item 0, is in stock.
		Assert.Equal((200, 1), (Prefs.GetSoftCurrency(), Prefs.GetInventoryItem(0)));
		Click("GameUI/UIFormConsumables/Close", 1f);
		RunUntil(() => LevelController.Instance.PlayState == EPlayState.Playing, 5f);

		var stats = Game.Instance.Statistics;
		Click("GameUI/UIFormGame/Orbs/Background/Lightning", 1f);
		Assert.Equal(0, Prefs.GetInventoryItem(0));
		RunUntil(() => stats.TotalKilled.Value == 3, 5f);
		// Every one of the three kills is credited to the lightning power.
		Assert.Equal(3, stats.PowerLightningKills.Value);
		Assert.True(stats.Points.Value > 0);

		// J16: the way back to the map after a win shows the post-level interstitial (past the first-launch delay).
		Prefs.SetFirstOpened(DateTime.UtcNow.AddHours(-1));
		HeyzapAds.Calls.Clear();
		ClaimRewards();
		Click("GameUI/UIFormEndGame/Highscore/Won/Next", 1f);
		RunUntil(() => SceneChanger.Instance.Current == EScene.Main);
		Assert.Contains("HZInterstitialAd.Show", HeyzapAds.Calls);
	}

	const string Keeper = "UI/UIFormMap/ShopKeeper/Keeper";

	/// <summary>
	/// Said returns "" while the keeper is absent, so RunUntil waits for him to appear and speak.
	/// </summary>
	static string Said() { return GameObject.Find(Keeper) != null ? Text(Keeper + "/Text") : ""; }

	[Fact]
	public void J19_CharacterShopSellsAndEquips_RefusesWithoutCoins_UpgradesRunes()
	{
		// 250 + 200 gives 450 coins for the shop.
		Boot(() => { NothingDue(); Prefs.AddSoftCurrency(200); });
		Click("UI/UIFormMap/ShopButton", 1f);
		Assert.Equal("Old Axe", Text("UI/UIFormCharacter/Title"));
		// A drag from x 640 to 240 over 10 frames pages to the next item.
		PointerInput.Drag(GameObject.Find("UI/UIFormCharacter/Drag"), new Vector2(640, 360), new Vector2(240, 360), 10, p => Host.Frame());
		Host.RunSeconds(1f);
		Assert.Equal(("Golden Axe", "300"), (Text("UI/UIFormCharacter/Title"), Text("UI/UIFormCharacter/BuyContent/Price")));
		// Redbeard holds it in his weapon slot at its sprite's size.
		var redbeard = GameObject.Find("Character/Redbeard");
		var axe = redbeard.GetComponent<SpineSpriteAttacher>();
		Assert.Same(axe.Attachment, redbeard.GetComponent<SkeletonAnimation>().skeleton.FindSlot("weapon").Attachment);
		Assert.Equal(("GoldenAxe", 0.01f), (axe.sprite.name, axe.Attachment.width));
		Click("UI/UIFormCharacter/BuyContent/Buy", 1f);
		Click("UI/UIFormBuyConfirmation/Yes", 1f);
		// 450 - 300 = 150 coins, and equipment 2 is in player 0's Weapon slot.
		Assert.Equal((150, 2), (Prefs.GetSoftCurrency(), Prefs.GetPlayerEquipment(0, EEquipmentType.Weapon)));
		Assert.True(DataStorage.Equipment.Get(2).IsUnlocked);

		Click("UI/UIFormCharacter/OutfitsTab", 1f);
		PointerInput.Drag(GameObject.Find("UI/UIFormCharacter/Drag"), new Vector2(640, 360), new Vector2(240, 360), 10, p => Host.Frame());
		Host.RunSeconds(1f);
		// The outfit costs 200 and only 150 coins remain, so Buy opens the coin shop and the
		// outfit stays locked.
		Assert.Equal("200", Text("UI/UIFormCharacter/BuyContent/Price"));
		Click("UI/UIFormCharacter/BuyContent/Buy", 1f);
		Assert.True(Form<UIFormShopIAP>().IsVisible);
		Assert.False(DataStorage.Equipment.Get(3).IsUnlocked);
		Click("UI/UIFormShopIAP/Close", 1f);

		// Runes: the selected rune's totem with skill level + 1 icons lit; an upgrade plays its Upgrade trigger (the
		// last level UpgradeFinal); out of the tab it goes, back in it shows the new level; a drag brings the next one.
		var runes = GameObject.Find("UI/UIFormCharacter/Runes").transform;
		(string, int, bool) Totem(string trigger) { var t = runes.GetChild(0); return (t.name, t.GetComponentsInChildren<Image>().Length,
			t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(trigger)); }
		Click("UI/UIFormCharacter/RunesTab", 2f);
		Assert.Equal(("Totem0(Clone)", 1, true), Totem("Intro"));
		Click("UI/UIFormCharacter/BuyContent/Buy", 1f);
		Click("UI/UIFormBuyConfirmation/Yes", 0.5f);
		// The first rune upgrade costs all 150 coins and raises skill 0 to 1.
		Assert.Equal((0, 1), (Prefs.GetSoftCurrency(), Prefs.GetSkillPoint(0)));
		Assert.Equal(("Totem0(Clone)", 1, true), Totem("Upgrade"));
		// A tab change while the upgrade plays; the next upgrade still plays its own.
		Click("UI/UIFormCharacter/WeaponsTab", 1f);
		Assert.Equal(0, runes.childCount);
		Click("UI/UIFormCharacter/RunesTab", 2f);
		Assert.Equal(("Totem0(Clone)", 2, true), Totem("Intro"));
		Prefs.AddSoftCurrency(300);
		Click("UI/UIFormCharacter/BuyContent/Buy", 1f);
		Click("UI/UIFormBuyConfirmation/Yes", 1f);
		// After 300 more coins the second upgrade plays UpgradeFinal. The totem still shows two
		// icons until it is shown again.
		Assert.Equal(("Totem0(Clone)", 2, true), Totem("UpgradeFinal"));
		PointerInput.Drag(GameObject.Find("UI/UIFormCharacter/Drag"), new Vector2(640, 360), new Vector2(240, 360), 10, p => Host.Frame());
		Host.RunSeconds(1f);
		// The drag brings the next rune, Totem1, with one icon and no upgrade playing.
		Assert.Equal(("Totem1(Clone)", 1, false), Totem("UpgradeFinal"));

		// The next level: Redbeard throws the Golden Axe (damage 2).
		Click("UI/UIFormCharacter/Back", 1f);
		Tap(Scenes.LevelPosition(0, 0));
		Click("UI/UIFormPlay/PlayButton", 1f);
		RunUntil(() => LevelController.Instance != null && LevelController.Instance.PlayState == EPlayState.Playing);
		Assert.Equal(2, ((PlayerControls)Game.Instance.GetPlayer(0).Controls).Weapon.Damage);

		// The shopkeeper: back on the map after the win he says his first line and the save keeps it; a tap sends him
		// away.
		PassTutorial();
		RunUntil(() => Alive.Length == 3);
		// One throw along each of lanes 3, 4 and 1 clears the three units.
		foreach (int lane in new[] { 3, 4, 1 }) ThrowAlong(LaneY(lane));
		ClaimRewards();
		Assert.False(Prefs.GetHasShownShopCharacter());
		Click("GameUI/UIFormEndGame/Highscore/Won/Next");
		RunUntil(() => Said() != "", 10f);
		Assert.Equal("Come and see my shop!", Said());
		Assert.True(Prefs.GetHasShownShopCharacter());
		Click(Keeper, 2f);
		Assert.Null(GameObject.Find(Keeper));

		// A data update brings a new outfit: after the next level he has new items.
		string patch = save + "-patch", list = File.ReadAllText(Path.Combine(Host.DataPath, "Data", "EquipmentList.txt"));
		Directory.CreateDirectory(patch);
		// The new entry goes in just before the list's last ']', adding one object to its array. A
		// file without ']' would make Insert throw.
		File.WriteAllText(Path.Combine(patch, "EquipmentList.txt"), list.Insert(list.LastIndexOf(']'),
			", { \"_id\": 5, \"_type\": \"Outfit\", \"_assetId\": 31, \"_name\": \"EQ3_NAME\", \"_price\": { \"_softPrice\": 400 } }"));
		// The patch folder sits next to the same save, so shop state carries over while the data
		// changes.
		Boot(NothingDue, patch);
		Tap(Scenes.LevelPosition(0, 0));
		Click("UI/UIFormPlay/PlayButton", 1f);
		PassTutorial();
		Host.RunSeconds(1f);
		Click("GameUI/UIFormGame/BackButton", 1f);
		Click("GameUI/UIFormPause/Home");
		RunUntil(() => Said() != "", 10f);
		Assert.Equal("I have new items for you!", Said());
	}
}
