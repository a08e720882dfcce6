using System;
using System.Collections.Generic;
using System.IO;
using Data;
using UnityEngine;
using Xunit;

// The shipped data set (src/Assets/Resources/Data, copied to the output) loads with the right runtime types and
// every id it names resolves.
public class DataTests
{
	public DataTests()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "data-tests-" + Guid.NewGuid().ToString("N"));
		Host.DataPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		DataStorage.Load();
		Localization.Load();
	}

	[Fact]
	public void WorldsLevelsAndObjectivesLoad()
	{
		World w0 = DataStorage.Worlds.Get(0), w1 = DataStorage.Worlds.Get(1);
		Assert.Equal(3, w0.Count);
		Assert.True(w0.IsUnlocked && w0.Get(0).IsUnlocked && !w0.Get(1).IsUnlocked && !w0.Get(2).IsUnlocked);
		Assert.False(w1.IsUnlocked);
		Assert.False(w1.FitsRequirement(5));
		Assert.Equal("Viking Shore", w0.Title);
		Assert.Equal(new[] { 0, 0 }, new[] { w0.Get(0).TutorialId, w0.Get(0).TutorialWaveIndex });
		Assert.Equal(new[] { 0, 0 }, new[] { w0.Get(1).CutsceneId, w0.Get(1).CutsceneWaveIndex });
		WaveOptionDrop drop = Assert.IsType<WaveOptionDrop>(Assert.Single(w0.Get(1).WaveOptions));
		Assert.IsType<WODElementEnergy>(Assert.Single(drop.GetType().GetField("finalElements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(drop) as WODElement[]));
		Assert.Equal(70, Assert.IsType<GMTarget>(w0.Get(2).Mode).AssetId);

		foreach (World w in new[] { w0, w1 })
			foreach (LevelInfo li in w.Levels)
			{
				Assert.Equal(w.Id, li.WorldId);
				Data.Level level = DataStorage.GetLevel(li.LevelId);
				Assert.Equal(li.Waves.Information.Layers.Length, level.WaveLayers.Length);
				Assert.True(level.GetUnitCount(li.Waves) > 0);
				foreach (int unitId in level.GetUniqueUnits(li.Waves))
					Assert.IsType<ControlBehaviourAi>(DataStorage.Units.Get(unitId).Behaviour);
				Assert.NotNull(DataStorage.GetEnvironment(li.EnvironmentId));
				Assert.Equal(3, li.ObjectiveInfo.Length);
				li.LoadObjectives();
				Assert.Equal(3, li.Objectives.Length);
			}

		Objective kill = w0.Get(0).Objectives[0];
		Assert.IsType<ObjectiveKill>(kill);
		Assert.Equal("Kill 3 enemies", kill.GetDescription());
		Assert.IsType<ObjectiveThrow>(w0.Get(0).Objectives[2]);
		Assert.Equal(Objective.OperatorType.LessEqual, w0.Get(0).Objectives[2].Operator);
	}

	[Fact]
	public void UnitsEquipmentConsumablesAndAchievementsHaveTheirTypes()
	{
		Assert.IsType<ControlBehaviourPlayer>(DataStorage.Units.Get(0).Behaviour);
		Assert.Equal("AiControls", DataStorage.Units.Get(2).Behaviour.ComponentName);
		Assert.Equal(2f, DataStorage.Units.Get(2).Stats.GetValue(EUnitStat.Life));
		Assert.True(DataStorage.Configuration.GetBaseStatValue(EUnitStat.AttackSpeed) > 0);

		var axe = Assert.IsType<EquipmentThrowableWeapon>(DataStorage.Equipment.Get(DataStorage.Configuration.DefaultWeaponId));
		Assert.True(axe.IsUnlocked && axe.ReturnToSender);
		Assert.Equal("EIThrowableWeapon", axe.ComponentType);
		Assert.Equal(EEquipmentType.Outfit, DataStorage.Equipment.Get(DataStorage.Configuration.DefaultOutfitId).Type);
		Assert.Equal(2, DataStorage.Equipment.GetArray(EEquipmentType.Weapon, true).Length);
		Assert.Equal(300, DataStorage.Equipment.Get(2).Price.Soft);

		var types = new List<Type>();
		foreach (Consumable c in DataStorage.Consumables.Consumables) types.Add(c.GetType());
		Assert.Equal(new[] { typeof(ConsumablePower), typeof(ConsumablePower), typeof(ConsumablePower), typeof(ConsumableTraps),
			typeof(ConsumableRecall), typeof(ConsumablePointModifier), typeof(ConsumableWeaponElement) }, types);
		Assert.Equal(new[] { 0, 4 }, Array.ConvertAll(DataStorage.Consumables.GetAvailable(false), c => c.Id));
		Assert.Equal(4f, DataStorage.Consumables.Get(0).GetFieldValue("Count", 1));

		Assert.IsType<AchievementKill>(DataStorage.Achievements.Get(0));
		Assert.IsType<AchievementGame>(DataStorage.Achievements.Get(2));
		Assert.IsType<AchievementEquipment>(DataStorage.Achievements.Get(3));
		Assert.Equal("ach_kills_2", DataStorage.Achievements.Get(0).GameServiceIds[1].androidId);

		Configuration config = DataStorage.Configuration;
		Assert.Equal(7, config.DailyContent.Length);
		Assert.Equal(new[] { "coins_small", "coins_large", "starter_pack", "energy_pack" }, config.GetProductIds());
		Assert.Equal(EAdType.RewardVideo, Assert.Single(config.RewardVideos).Placement.type);
		Assert.Equal(400, config.GetRevivePrice(9).Soft);
	}

	[Fact]
	public void EveryAssetAndTextTheDataNamesExists()
	{
		var ids = new List<int>();
		for (int i = 0; i < DataStorage.Assets.Count; i++) ids.Add(DataStorage.Assets.GetAt(i).Id);
		Assert.Equal(ids, new SortedSet<int>(ids));

		var named = new List<int> { 70, DataStorage.Props.GetAtlas(0).AssetId };
		var keys = new List<string> { "WORLD_1", "WORLD_2", "ENERGY", "LABEL_GO", "YOU", "NPC_ENERGY_FREE" };
		foreach (Unit u in DataStorage.Units.Units) named.Add(u.AssetId);
		foreach (Equipment e in DataStorage.Equipment.Equipment) { named.Add(e.AssetId); keys.Add(e.Name); keys.Add(e.Description); }
		foreach (Consumable c in DataStorage.Consumables.Consumables)
		{
			if (c is ConsumablePower p) named.Add(p.AssetId);
			if (c is ConsumableTraps t) named.Add(t.AssetId);
			keys.Add(c.Name); keys.Add(c.Description); keys.Add("CON" + c.Id + "_NAME");
			foreach (Consumable.Level l in c.Descriptions) { keys.Add(l.Title); keys.Add(l.Description); }
		}
		for (int i = 0; i < DataStorage.Objectives.Count; i++) keys.Add(DataStorage.Objectives.GetAt(i).Description);
		for (int i = 0; i < DataStorage.Achievements.Count; i++) { keys.Add(DataStorage.Achievements.GetAt(i).Name); keys.Add(DataStorage.Achievements.GetAt(i).Description); }
		foreach (int id in named) Assert.NotNull(DataStorage.Assets.Get(id));
		foreach (string key in keys) Assert.True(Localization.TryGet(key, out _), key);

		Assert.Equal(ELanguage.English, Localization.CurrentLanguage);
		Localization.SetNextLanguage();
		Assert.Equal(ELanguage.German, Localization.CurrentLanguage);
		Assert.True(Localization.TryGet("BTN_PLAY", out string play));
		Assert.Equal("Spielen", play);
		Localization.SetNextLanguage();
		Assert.Equal(ELanguage.English, Localization.CurrentLanguage);
	}
}
