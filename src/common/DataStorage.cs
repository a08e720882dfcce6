/*
 * Global cache for the game data lists, filled by Load. The static constructor runs Load unless
 * the loaded scene is named Start. Each list is read from a file held by WebBackendFileHistory
 * when that is in use and has a local version above 0; otherwise it comes from Data.Storage. A
 * null result becomes an empty list, so the accessors never return null after Load, and Prefs data
 * is loaded only after every list exists.
 */
using UnityEngine;

public static class DataStorage
{
	private static Data.UnitList _units;
	private static Data.WorldList _worlds;
	private static Data.WorldList _multiplayerWorlds;
	private static Data.ObjectiveList _objectives;
	private static Data.EquipmentList _equipment;
	private static Data.PropList _props;
	private static Data.AssetList _assets;
	private static Data.Achievements _achievements;
	private static Data.ConsumableList _consumables;
	private static Data.Configuration _configuration;

	static DataStorage()
	{
		if (!Application.loadedLevelName.Equals("Start"))
		{
			Load();
		}
	}

	#region Accessors
	public static Data.UnitList Units
	{
		get
		{
			return _units;
		}
	}

	public static Data.WorldList Worlds
	{
		get
		{
			return _worlds;
		}
	}

	public static Data.WorldList MultiplayerWorlds
	{
		get
		{
			return _multiplayerWorlds;
		}
	}

	public static Data.ObjectiveList Objectives
	{
		get
		{
			return _objectives;
		}
	}

	public static Data.EquipmentList Equipment
	{
		get
		{
			return _equipment;
		}
	}

	public static Data.PropList Props
	{
		get
		{
			return _props;
		}
	}

	public static Data.AssetList Assets
	{
		get
		{
			return _assets;
		}
	}

	public static Data.Achievements Achievements
	{
		get
		{
			return _achievements;
		}
	}

	public static Data.ConsumableList Consumables
	{
		get
		{
			return _consumables;
		}
	}

	public static Data.Configuration Configuration
	{
		get
		{
			return _configuration;
		}
	}

	public static bool IsLoaded
	{
		get;
		private set;
	}
	#endregion

	public static void Load()
	{
		// Units, props and assets skip the history file and always come from Data.Storage.
		_units = Data.Storage.Get<Data.UnitList>();
		_worlds = LoadFile<Data.WorldList>();
		// Same type as the world list, but stored under its own file name.
		_multiplayerWorlds = LoadFile<Data.WorldList>("MultiplayerWorldList");
		_objectives = LoadFile<Data.ObjectiveList>();
		_equipment = LoadFile<Data.EquipmentList>();
		_props = Data.Storage.Get<Data.PropList>();
		_assets = Data.Storage.Get<Data.AssetList>();
		_consumables = LoadFile<Data.ConsumableList>();
		_configuration = LoadFile<Data.Configuration>();
		_achievements = LoadFile<Data.Achievements>();

		if (_units == null)
		{
			_units = new Data.UnitList();
		}

		if (_worlds == null)
		{
			_worlds = new Data.WorldList();
		}

		if (_multiplayerWorlds == null)
		{
			_multiplayerWorlds = new Data.WorldList();
		}

		if (_objectives == null)
		{
			_objectives = new Data.ObjectiveList();
		}

		if (_equipment == null)
		{
			_equipment = new Data.EquipmentList();
		}

		if (_props == null)
		{
			_props = new Data.PropList();
		}

		if (_assets == null)
		{
			_assets = new Data.AssetList();
		}

		if (_consumables == null)
		{
			_consumables = new Data.ConsumableList();
		}

		if (_configuration == null)
		{
			_configuration = new Data.Configuration();
		}

		if (_achievements == null)
		{
			_achievements = new Data.Achievements();
		}

		// After lists are loaded, we can load Prefs data into them
		_worlds.LoadPrefsData();
		_equipment.LoadPrefsData();
		_consumables.LoadPrefsData();
		_achievements.LoadPrefsData();

		// Set only once Load has finished.
		IsLoaded = true;
	}

	public static Data.Level GetLevel(int id)
	{
		return LoadFile<Data.Level>(id);
	}

	/// <summary>
	/// Falls back to the default environment from Configuration when the requested id gives null.
	/// </summary>
	public static Data.Environment GetEnvironment(int id)
	{
		Data.Environment env = Data.Storage.Get<Data.Environment>(id);
		if (env == null)
		{
			env = Data.Storage.Get<Data.Environment>(_configuration.DefaultEnvironmentId);
		}
		return env;
	}

	/// <summary>
	/// The three overloads name the history file by type name, by the given file name, or by type
	/// name plus id, for example Level4. An empty result means the data comes from Data.Storage
	/// instead.
	/// </summary>
	public static T LoadFile<T>() where T : new()
	{
		string file = LoadHistoryFile((typeof(T)).Name);
		return string.IsNullOrEmpty(file) ? Data.Storage.Get<T>() : FFJson.Json.Deserialize<T>(file);
	}

	public static T LoadFile<T>(string filename) where T : new()
	{
		string file = LoadHistoryFile(filename);
		return string.IsNullOrEmpty(file) ? Data.Storage.Get<T>(filename) : FFJson.Json.Deserialize<T>(file);
	}

	public static T LoadFile<T>(int id) where T : new()
	{
		string file = LoadHistoryFile((typeof(T)).Name + id);
		return string.IsNullOrEmpty(file) ? Data.Storage.Get<T>(id) : FFJson.Json.Deserialize<T>(file);
	}

	/// <summary>
	/// Returns an empty string when the history component is absent or unused, or has no local copy
	/// with a positive version.
	/// </summary>
	private static string LoadHistoryFile(string filename)
	{
		var webBackendFiles = MonoSingleton<WebBackendFileHistory>.Instance;
		if (webBackendFiles != null && webBackendFiles.Use)
		{
			WebBackendFileHistory.File file = webBackendFiles.GetFile(filename);
			if (file != null && file.Exists() && file.LocalVersion > 0)
			{
				return file.Load();
			}
		}
		return string.Empty;
	}
}
