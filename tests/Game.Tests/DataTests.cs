/*
 * Points Host at a Resources folder beside the test binaries, then loads DataStorage and
 * Localization from it. The test then checks the asset table's id order, and collects asset ids
 * and text keys from units, equipment, consumables, objectives and achievements. Each collected id
 * or key must resolve.
 */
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
		// DataPath must be set before DataStorage.Load and Localization.Load run, since both are
		// called right after it in this constructor.
		Host.DataPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		DataStorage.Load();
		Localization.Load();
	}

	[Fact]
	public void EveryAssetAndTextTheDataNamesExists()
	{
		var ids = new List<int>();
		for (int i = 0; i < DataStorage.Assets.Count; i++) ids.Add(DataStorage.Assets.GetAt(i).Id);
		// A SortedSet sorts the ids and drops duplicates, so the two sequences match only when the
		// ids run strictly upward. For example, 3,5,5 becomes 3,5 and fails.
		Assert.Equal(ids, new SortedSet<int>(ids));

		var named = new List<int> { 70, DataStorage.Props.GetAtlas(0).AssetId };
		var keys = new List<string> { "WORLD_1", "WORLD_2", "ENERGY", "LABEL_GO", "YOU", "NPC_ENERGY_FREE" };
		foreach (Unit u in DataStorage.Units.Units) named.Add(u.AssetId);
		foreach (Equipment e in DataStorage.Equipment.Equipment) { named.Add(e.AssetId); keys.Add(e.Name); keys.Add(e.Description); }
		foreach (Consumable c in DataStorage.Consumables.Consumables)
		{
			if (c is ConsumablePower p) named.Add(p.AssetId);
			if (c is ConsumableTraps t) named.Add(t.AssetId);
			// Each consumable also needs a key built from its id. For example, id 4 gives
			// "CON4_NAME".
			keys.Add(c.Name); keys.Add(c.Description); keys.Add("CON" + c.Id + "_NAME");
			foreach (Consumable.Level l in c.Descriptions) { keys.Add(l.Title); keys.Add(l.Description); }
		}
		for (int i = 0; i < DataStorage.Objectives.Count; i++) keys.Add(DataStorage.Objectives.GetAt(i).Description);
		for (int i = 0; i < DataStorage.Achievements.Count; i++) { keys.Add(DataStorage.Achievements.GetAt(i).Name); keys.Add(DataStorage.Achievements.GetAt(i).Description); }
		foreach (int id in named) Assert.NotNull(DataStorage.Assets.Get(id));
		// The key is passed as the failure message, so a failing run names the text that is
		// missing.
		foreach (string key in keys) Assert.True(Localization.TryGet(key, out _), key);
	}
}
