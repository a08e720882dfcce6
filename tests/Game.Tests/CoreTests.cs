using System.IO;
using UnityEngine;
using Xunit;

public class CoreTests
{
	public CoreTests()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void PoolHandsOutClonesAndTakesThemBack()
	{
		var original = new GameObject("Unit").AddComponent<MonoPoolable>();
		int key = Pool.Create(original, 2);

		var first = Pool.Get<MonoPoolable>(key);
		var second = Pool.Get<MonoPoolable>(key);
		var third = Pool.Get<MonoPoolable>(key);
		Assert.NotSame(first, second);
		Assert.NotSame(original, third);
		Assert.True(first.gameObject.activeSelf);
		Assert.Equal(3, Pool.GetAllUsed<MonoPoolable>().Length);

		Pool.Return(second);
		Assert.False(second.gameObject.activeSelf);
		Assert.Equal(2, Pool.GetAllUsed<MonoPoolable>().Length);
		Assert.Same(second, Pool.Get<MonoPoolable>(key));
		Pool.Clear();
	}

	[Fact]
	public void SavedPrefsSurviveARestart()
	{
		string folder = Host.PersistentDataPath;
		Prefs.SetPlayerEquipment(0, EEquipmentType.Outfit, 3);
		CPlayerPrefs.Save();

		Host.PersistentDataPath = folder + "-other";
		Assert.Equal(1, Prefs.GetPlayerEquipment(0, EEquipmentType.Outfit, 1));
		Host.PersistentDataPath = folder;
		Assert.Equal(3, Prefs.GetPlayerEquipment(0, EEquipmentType.Outfit, 1));
		Assert.Equal(3, CPlayerPrefs.GetInt("Player0_Equipment_Outfit"));
	}

	[Fact]
	public void StorageKeepsTheTypesOfAPolymorphicList()
	{
		Host.DataPath = Path.Combine(Host.PersistentDataPath, "Resources");
		Directory.CreateDirectory(Path.Combine(Host.DataPath, "Data"));
		File.WriteAllText(Path.Combine(Host.DataPath, "Data", "ObjectiveList.txt"),
			"{ \"objectives\": [ { \"$type\": \"Data.ObjectiveKill\", \"_id\": 4, \"_unitId\": 2 }, { \"$type\": \"Data.ObjectivePoints\", \"_id\": 5 } ] }");

		var list = Data.Storage.Get<Data.ObjectiveList>();
		Assert.IsType<Data.ObjectiveKill>(list.Get(4));
		Assert.IsType<Data.ObjectivePoints>(list.Get(5));
		Assert.Null(list.Get(6));
	}

	[Fact]
	public void TimesAreFormattedAsTheCounterShowsThem()
	{
		Assert.Equal("1:02:05", DateTimeHelper.Format(3725, ':', true, true, true));
		Assert.Equal("2:05", DateTimeHelper.Format(125, ':', false, true, true));
		Assert.True(DateTimeHelper.IsAfter(System.DateTime.UtcNow, 0, 0, -1));
		Assert.True(DateTimeHelper.IsBefore(System.DateTime.UtcNow, 0, 1, 0));
	}
}
