/// <summary>
/// Wraps CPlayerPrefs with typed getters and setters for saved progress, settings, currencies,
/// achievements, ad timing, cached leaderboards and social login data. Each getter and setter pair
/// builds the same key string from its arguments, so a getter sees only what its matching setter
/// wrote, and any change to a key format leaves previously stored values unread. Several getters
/// take their defaults from DataStorage.Configuration, so it must be loaded before they are called.
/// Currency changes go through private setters that store the new balance and then fire the static
/// change callbacks.
/// </summary>
public static class Prefs
{
	/// <summary>
	/// Each callback receives the new balance after it has been stored. For each currency the plain
	/// callback runs before the post callback.
	/// </summary>
	public static System.Action<int> onSoftCurrencyChanged = null;
	public static System.Action<int> onPostSoftCurrencyChanged = null;
	public static System.Action<int> onHardCurrencyChanged = null;
	public static System.Action<int> onPostHardCurrencyChanged = null;

	//-------------------------------------------------
	public static void SetPlayerModel(int playerId, int modelId)
	{
		// Example: player 2 gives the key Player2_UnitId, the same key GetPlayerModel reads.
		string key = "Player" + playerId + "_UnitId";
		CPlayerPrefs.SetInt(key, modelId, CPlayerPrefs.EPriority.Normal);
	}


	//-------------------------------------------------
	public static int GetPlayerModel(int playerId, int defaultModelId)
	{
		string key = "Player" + playerId + "_UnitId";
		return CPlayerPrefs.GetInt(key, defaultModelId);
	}


	//-------------------------------------------------
	public static void SetPlayerEquipment(int playerId, EEquipmentType equipmentType, int equipmentId)
	{
		// The enum is concatenated by its name, for example Player1_Equipment_Weapon, so renaming
		// an EEquipmentType member changes the key and stored choices are no longer found.
		string key = "Player" + playerId + "_Equipment_" + equipmentType;
		CPlayerPrefs.SetInt(key, equipmentId, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static int GetPlayerEquipment(int playerId, EEquipmentType equipmentType)
	{
		int defaultEquipmentId = 0;

		// This getter falls back to id 0 when no configuration is loaded. Otherwise Weapon takes
		// the configured default weapon and every other type takes the default outfit.
		if (DataStorage.Configuration != null)
		{
			if (equipmentType == EEquipmentType.Weapon)
			{
				defaultEquipmentId = DataStorage.Configuration.DefaultWeaponId;
			}
			else
			{
				defaultEquipmentId = DataStorage.Configuration.DefaultOutfitId;
			}
		}

		return GetPlayerEquipment(playerId, equipmentType, defaultEquipmentId);
	}


	//-------------------------------------------------
	public static int GetPlayerEquipment(int playerId, EEquipmentType equipmentType, int defaultEquipmentId)
	{
		string key = "Player" + playerId + "_Equipment_" + equipmentType;
		return CPlayerPrefs.GetInt(key, defaultEquipmentId);
	}


	//-------------------------------------------------
	public static void SetLevelUnlocked(int worldId, int levelId, bool isUnlocked)
	{
		// World 2, level 5 gives Level_2x5_unlocked. The other per-level keys share the Level_2x5_
		// style prefix and differ only in their suffix.
		string key = "Level_" + worldId + "x" + levelId + "_unlocked";
		CPlayerPrefs.SetBoolean(key, isUnlocked, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetLevelUnlocked(int worldId, int levelId, bool defaultIsUnlocked)
	{
		string key = "Level_" + worldId + "x" + levelId + "_unlocked";
		return CPlayerPrefs.GetBoolean(key, defaultIsUnlocked);
	}


	//-------------------------------------------------
	public static void SetLevelStars(int worldId, int levelId, int stars)
	{
		// Stars are clamped on both write and read. With MaxStars 3, a value of 5 is stored as 3
		// and -1 as 0, and any stored value outside that range also reads back clamped.
		stars = UnityEngine.Mathf.Clamp(stars, 0, DataStorage.Configuration.MaxStars);
		string key = "Level_" + worldId + "x" + levelId + "_stars";
		CPlayerPrefs.SetInt(key, stars, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static int GetLevelStars(int worldId, int levelId, int defaultStars)
	{
		string key = "Level_" + worldId + "x" + levelId + "_stars";
		int stars = CPlayerPrefs.GetInt(key, defaultStars);
		return UnityEngine.Mathf.Clamp(stars, 0, DataStorage.Configuration.MaxStars);
	}


	//-------------------------------------------------
	public static void SetLevelPoints(int worldId, int levelId, int points)
	{
		string key = "Level_" + worldId + "x" + levelId + "_points";
		CPlayerPrefs.SetInt(key, points, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static int GetLevelPoints(int worldId, int levelId, int defaultPoints)
	{
		string key = "Level_" + worldId + "x" + levelId + "_points";
		return CPlayerPrefs.GetInt(key, defaultPoints);
	}


	//-------------------------------------------------
	public static bool GetLevelQuest(int worldId, int levelId)
	{
		string key = "Level_" + worldId + "x" + levelId + "_quest";
		// Quest, played and dirty flags read as false when they have never been written.
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetLevelQuest(int worldId, int levelId, bool value)
	{
		string key = "Level_" + worldId + "x" + levelId + "_quest";
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static void SetWorldUnlocked(int worldId, bool isUnlocked)
	{
		string key = "World_" + worldId + "_unlocked";
		CPlayerPrefs.SetBoolean(key, isUnlocked, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetWorldUnlocked(int worldId, bool defaultIsUnlocked)
	{
		string key = "World_" + worldId + "_unlocked";
		return CPlayerPrefs.GetBoolean(key, defaultIsUnlocked);
	}


	//-------------------------------------------------
	public static void SetNextLevel(int worldId, int levelId)
	{
		string key = "Level_Next";
		// Stored as one string such as 3x7, the world and level joined by x, which TryGetNextLevel
		// splits apart again.
		CPlayerPrefs.SetString(key, (worldId + "x" + levelId), CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool HasNextLevel()
	{
		// Checks only that the key exists; TryGetNextLevel can still fail on what it contains.
		return CPlayerPrefs.HasKey("Level_Next");
	}


	//-------------------------------------------------
	public static bool GetHasPlayed(int worldId, int levelId)
	{
		string key = "Level_" + worldId + "x" + levelId + "_played";
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetHasPlayed(int worldId, int levelId, bool hasPlayed)
	{
		string key = "Level_" + worldId + "x" + levelId + "_played";
		CPlayerPrefs.SetBoolean(key, hasPlayed, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static void SetLevelMarkedAsDirty(int worldId, int levelId, bool value)
	{
		string key = "Level_" + worldId + "x" + levelId + "_dirty";
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetLevelMarkedAsDirty(int worldId, int levelId)
	{
		string key = "Level_" + worldId + "x" + levelId + "_dirty";
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static bool TryGetNextLevel(out int worldId, out int levelId)
	{
		worldId = 0;
		levelId = 0;
		if (!HasNextLevel())
		{
			return false;
		}

		string nextLevel = CPlayerPrefs.GetString("Level_Next", string.Empty);
		string[] splittedLevelIndex = nextLevel.Split('x');

		// The split must give exactly two parts, so an empty string or 3x7x1 fails. int.TryParse
		// writes its out value even when it fails: for 3xA, worldId becomes 3 and levelId 0, and
		// false is returned, so callers must check the result before using the ids.
		if (splittedLevelIndex.Length != 2 ||
			!int.TryParse(splittedLevelIndex[0], out worldId) ||
			!int.TryParse(splittedLevelIndex[1], out levelId))
		{
			return false;
		}

		return true;
	}


	//-------------------------------------------------
	public static void SetEquipmentUnlocked(int equipmentId, bool isUnlocked)
	{
		string key = "Equipment_" + equipmentId + "_unlocked";
		CPlayerPrefs.SetBoolean(key, isUnlocked, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetEquipmentUnlocked(int equipmentId, bool defaultIsUnlocked)
	{
		string key = "Equipment_" + equipmentId + "_unlocked";
		return CPlayerPrefs.GetBoolean(key, defaultIsUnlocked);
	}


	//-------------------------------------------------
	public static bool GetObjectiveCollected(int worldId, int levelId, int objectiveId)
	{
		// Collected flags separate the ids with underscores, as in Objective_1_2_3_completed,
		// while the unlocked flags below use x, as in Objective_1x2x3. The two kinds of flag
		// therefore never share a key.
		string key = "Objective_" + worldId + "_" + levelId + "_" + objectiveId + "_completed";
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetObjectiveCollected(int worldId, int levelId, int objectiveId, bool completed)
	{
		string key = "Objective_" + worldId + "_" + levelId + "_" + objectiveId + "_completed";
		CPlayerPrefs.SetBoolean(key, completed, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetObjectiveUnlocked(int worldId, int levelId, int objectiveId, bool defaultValue)
	{
		string key = "Objective_" + worldId + "x" + levelId + "x" + objectiveId;
		return CPlayerPrefs.GetBoolean(key, defaultValue);
	}


	//-------------------------------------------------
	public static void SetObjectiveUnlocked(int worldId, int levelId, int objectiveId, bool value)
	{
		string key = "Objective_" + worldId + "x" + levelId + "x" + objectiveId;
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetHasSeenTutorial(int worldId, int levelId, int tutorialId)
	{
		// Ids are colon-separated, for example TutorialSeen_1:2:0.
		string key = "TutorialSeen_" + worldId + ":" + levelId + ":" + tutorialId;
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetHasSeenTutorial(int worldId, int levelId, int tutorialId, bool value)
	{
		string key = "TutorialSeen_" + worldId + ":" + levelId + ":" + tutorialId;
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Normal);
	}


	//-------------------------------------------------
	public static bool GetHasSeenPowerTutorial(int id)
	{
		string key = "PowerTutorialSeen_" + id;
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetHasSeenPowerTutorial(bool value, int id)
	{
		// This setter takes the value before the id, unlike the other setters here.
		string key = "PowerTutorialSeen_" + id;
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetDropOnce(int worldId, int levelId, int dropIndex, bool isFinal)
	{
		// The final drop and the unit drop of the same index keep separate flags, for example
		// LevelDropOnce_1x2x0_Final and LevelDropOnce_1x2x0_Unit.
		string key = "LevelDropOnce_" + worldId + "x" + levelId + "x" + dropIndex + "_" + (isFinal ? "Final" : "Unit");
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetDropOnce(int worldId, int levelId, int dropIndex, bool isFinal)
	{
		string key = "LevelDropOnce_" + worldId + "x" + levelId + "x" + dropIndex + "_" + (isFinal ? "Final" : "Unit");
		// Always writes true; this class has no call that clears a drop-once flag.
		CPlayerPrefs.SetBoolean(key, true, CPlayerPrefs.EPriority.Important);
	}



	//-------------------------------------------------
	public static uint GetAchievementValue(int id, uint defaultValue = 0)
	{
		string key = "Achievement_" + id;
		// The uint-to-int cast is unchecked by default, so values above int.MaxValue are stored as
		// negative ints. The reverse cast restores them bit for bit, and the same holds for the
		// total and level values below.
		return (uint)CPlayerPrefs.GetInt(key, (int)defaultValue);
	}


	//-------------------------------------------------
	public static void SetAchievementValue(int id, uint value)
	{
		string key = "Achievement_" + id;
		CPlayerPrefs.SetInt(key, (int)value, CPlayerPrefs.EPriority.Normal);
	}


	//-------------------------------------------------
	public static uint GetAchievementTotalValue(int id, uint defaultValue = 0)
	{
		string key = "Achievement_" + id + "_total";
		return (uint)CPlayerPrefs.GetInt(key, (int)defaultValue);
	}


	//-------------------------------------------------
	public static void SetAchievementTotalValue(int id, uint value)
	{
		string key = "Achievement_" + id + "_total";
		CPlayerPrefs.SetInt(key, (int)value, CPlayerPrefs.EPriority.Normal);
	}


	//-------------------------------------------------
	public static uint GetAchievementLevel(int id, uint defaultValue = 0)
	{
		string key = "Achievement_" + id + "_level";
		return (uint)CPlayerPrefs.GetInt(key, (int)defaultValue);
	}


	//-------------------------------------------------
	public static void SetAchievementLevel(int id, uint value)
	{
		string key = "Achievement_" + id + "_level";
		CPlayerPrefs.SetInt(key, (int)value, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetAchievementMarkedAsDirty(int id)
	{
		string key = "Achievement_" + id + "_dirty";
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetAchievementMarkedAsDirty(int id, bool value)
	{
		string key = "Achievement_" + id + "_dirty";
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Normal);
	}


	//-------------------------------------------------
	public static bool GetRetrievedAchievements()
	{
		string key = "Login_Retrieved_Achievements";
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static System.DateTime GetFirstOpened()
	{
		// GetDateTime adds the Time_ prefix, so this value lives under Time_AdsDelaySeconds.
		string key = "AdsDelaySeconds";
		return GetDateTime(key);
	}

	//-------------------------------------------------
	public static void SetFirstOpened(System.DateTime remainingTime)
	{
		string key = "AdsDelaySeconds";
		SetDateTime(key, remainingTime, CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static System.DateTime GetLastRewardVideoTime(string adTag)
	{
		// Each ad tag gets its own key. A null adTag concatenates as an empty string, giving plain
		// VideoLastSeen.
		string key = adTag + "VideoLastSeen";
		return GetDateTime(key);
	}

	//-------------------------------------------------
	public static void SetLastRewardVideoTime(string adTag, System.DateTime dateTime)
	{
		string key = adTag + "VideoLastSeen";
		SetDateTime(key, dateTime, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static bool GetRetrievedProgress()
	{
		string key = "Login_Retrieved_Progress";
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static void SetRetrievedProgress(bool retrieved)
	{
		string key = "Login_Retrieved_Progress";
		CPlayerPrefs.SetBoolean(key, retrieved, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static void SetRetrievedAchievements(bool retrieved)
	{
		string key = "Login_Retrieved_Achievements";
		CPlayerPrefs.SetBoolean(key, retrieved, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static void SetDateTime(string key, System.DateTime time, CPlayerPrefs.EPriority priority)
	{
		// Only DateTime.Ticks is stored, as a decimal string, and not the Kind. Values read back
		// through GetDateTime therefore come back with DateTimeKind.Unspecified.
		key = "Time_" + key;

		CPlayerPrefs.SetString(key, time.Ticks.ToString(), priority);
	}


	//-------------------------------------------------
	public static System.DateTime GetDateTime(string key)
	{
		// A missing or unparseable entry returns the fixed default built here.
		return GetDateTime(key, new System.DateTime(1970, 1, 1));
	}


	//-------------------------------------------------
	public static System.DateTime GetDateTime(string key, System.DateTime defaultTime)
	{
		long defaultTicks = defaultTime.Ticks;

		key = "Time_" + key;
		// The default ticks double as the default stored string, and the TryParse below catches
		// non-numeric text, so both a missing key and corrupt text yield defaultTime. Ticks
		// outside DateTime's range would still make the constructor throw.
		string ticks = CPlayerPrefs.GetString(key, defaultTicks.ToString());

		long time = 0;
		if (!long.TryParse(ticks, out time))
		{
			time = defaultTicks;
		}

		return new System.DateTime(time);
	}

	//-------------------------------------------------
	public static void SetNtpTime(string key, System.DateTime time)
	{
		// Uses the same Time_ prefix as SetDateTime, so a key written by either can be read by
		// GetDateTime or GetNtpTime. This setter differs only in its fixed Normal priority.
		key = "Time_" + key;

		CPlayerPrefs.SetString(key, time.Ticks.ToString(), CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static System.DateTime GetNtpTime(string key)
	{
		// Falls back to NTPTimeCheck.ReferenceTime, not a fixed value, when the key is missing or
		// its text does not parse.
		long defaultTicks = NTPTimeCheck.ReferenceTime.Ticks;

		key = "Time_" + key;
		string ticks = CPlayerPrefs.GetString(key, defaultTicks.ToString());

		long time = 0;
		if (!long.TryParse(ticks, out time))
		{
			time = defaultTicks;
		}

		return new System.DateTime(time);
	}

	//-------------------------------------------------
	public static int GetFreeEnergyCount()
	{
		string key = "Energy_FreeCount";
		return CPlayerPrefs.GetInt(key, 0);
	}

	//-------------------------------------------------
	public static void SetFreeEnergyCount(int value)
	{
		string key = "Energy_FreeCount";
		CPlayerPrefs.SetInt(key, value, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static int GetEnergyCount()
	{
		// The energy count defaults to the configured starting value, while the free-count and
		// maximum-added counters default to 0.
		int defaultValue = DataStorage.Configuration.DefaultEnergyCount;

		string key = "Energy_Count";
		return CPlayerPrefs.GetInt(key, defaultValue);
	}

	//-------------------------------------------------
	public static void SetEnergyCount(int value)
	{
		string key = "Energy_Count";
		CPlayerPrefs.SetInt(key, value, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static int GetMaximumEnergyAdded()
	{
		string key = "Energy_Maximum_Added";
		return CPlayerPrefs.GetInt(key, 0);
	}

	//-------------------------------------------------
	public static void SetMaximumEnergyAdded(int added)
	{
		string key = "Energy_Maximum_Added";
		CPlayerPrefs.SetInt(key, added, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static bool GetIsLoggedInToGameService()
	{
		string key = "IsLoggedIn_GameService";
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static void SetIsLoggedInToGameService(bool isLoggedIn)
	{
		string key = "IsLoggedIn_GameService";
		CPlayerPrefs.SetBoolean(key, isLoggedIn, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static bool GetHasAskedForGsLogin()
	{
		string key = "HasAskedForLogin_GameService";
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static void SetHasAskedForGsLogin(bool hasAsked)
	{
		string key = "HasAskedForLogin_GameService";
		CPlayerPrefs.SetBoolean(key, hasAsked, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	private static void SetSoftCurrency(int value)
	{
		string key = "player_softCurrency";
		CPlayerPrefs.SetInt(key, value, CPlayerPrefs.EPriority.Important);
		// The balance is stored before any callback runs, so a subscriber that calls
		// GetSoftCurrency sees the updated value.
		if (onSoftCurrencyChanged != null)
			onSoftCurrencyChanged(value);
		if (onPostSoftCurrencyChanged != null)
			onPostSoftCurrencyChanged(value);

	}


	//-------------------------------------------------
	public static void AddSoftCurrency(int value)
	{
		// A read-modify-write with no clamp: a current balance of 100 with RemoveSoftCurrency(150)
		// stores -50 and fires both callbacks with -50.
		int current = GetSoftCurrency();
		SetSoftCurrency(current + value);
	}


	//-------------------------------------------------
	public static void RemoveSoftCurrency(int value)
	{
		AddSoftCurrency(-value);
	}


	//-------------------------------------------------
	public static int GetSoftCurrency()
	{
		// The configured starting soft balance is the default, so a new save begins there without
		// any write.
		return GetSoftCurrency(DataStorage.Configuration.DefaultStartCurrency.Soft);
	}


	//-------------------------------------------------
	public static int GetSoftCurrency(int defaultValue)
	{
		string key = "player_softCurrency";
		return CPlayerPrefs.GetInt(key, defaultValue);
	}


	//-------------------------------------------------
	private static void SetHardCurrency(int value)
	{
		string key = "player_hardCurrency";
		CPlayerPrefs.SetInt(key, value, CPlayerPrefs.EPriority.Important);
		if (onHardCurrencyChanged != null)
			onHardCurrencyChanged(value);
		if (onPostHardCurrencyChanged != null)
			onPostHardCurrencyChanged(value);
	}


	//-------------------------------------------------
	public static void AddHardCurrency(int value)
	{
		// Mirrors the soft path with its own key and callbacks: a balance of 20 with
		// AddHardCurrency(5) stores 25, then fires both hard callbacks with 25.
		int current = GetHardCurrency();
		SetHardCurrency(current + value);
	}


	//-------------------------------------------------
	public static void RemoveHardCurrency(int value)
	{
		AddHardCurrency(-value);
	}


	//-------------------------------------------------
	public static int GetHardCurrency()
	{
		return GetHardCurrency(DataStorage.Configuration.DefaultStartCurrency.Hard);
	}


	//-------------------------------------------------
	public static int GetHardCurrency(int defaultValue)
	{
		string key = "player_hardCurrency";
		return CPlayerPrefs.GetInt(key, defaultValue);
	}

	//-------------------------------------------------
	public static void SetSkillPoint(int consumableId, int value)
	{
		string key = "player_skill_" + consumableId;
		CPlayerPrefs.SetInt(key, value, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static int GetSkillPoint(int consumableId)
	{
		string key = "player_skill_" + consumableId;
		return CPlayerPrefs.GetInt(key, 0);
	}

	//-------------------------------------------------
	public static int GetInventoryItem(int consumableId)
	{
		string key = "player_inv_" + consumableId;
		return CPlayerPrefs.GetInt(key, 0);
	}

	//-------------------------------------------------
	public static void SetInventoryItems(int consumableId, int count)
	{
		string key = "player_inv_" + consumableId;
		CPlayerPrefs.SetInt(key, count, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static void AddInventoryItem(int consumableId, int count)
	{
		// Adds to the stored count, which defaults to 0, so a first AddInventoryItem(id, 3) stores
		// 3; a negative count lowers it with no floor.
		SetInventoryItems(consumableId, (GetInventoryItem(consumableId) + count));
	}

	//-------------------------------------------------
	public static bool GetConsumableUnlocked(int consumableId, bool defaultValue = false)
	{
		string key = "consumable_unlocked_" + consumableId;
		return CPlayerPrefs.GetBoolean(key, defaultValue);
	}

	//-------------------------------------------------
	public static void SetConsumableUnlocked(int consumableId)
	{
		string key = "consumable_unlocked_" + consumableId;
		// Only ever writes true; until then, GetConsumableUnlocked returns the caller's default.
		CPlayerPrefs.SetBoolean(key, true, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static float GetVolume(EAudioType type)
	{
		float defaultVolume = 1.0f;
		// SFX and Ambience use the configured SFX default and every other audio type the music
		// default, so the initial 1.0 is always replaced.
		if (type == EAudioType.SFX || type == EAudioType.Ambience)
		{
			defaultVolume = DataStorage.Configuration.DefaultSfxVolume;
		}
		else
		{
			defaultVolume = DataStorage.Configuration.DefaultMusicVolume;
		}

		return GetVolume(type, defaultVolume);
	}

	//-------------------------------------------------
	public static float GetVolume(EAudioType type, float defaultVolume)
	{
		// The key uses the enum name, for example Audio_SFX, shared by the getter and SetVolume.
		string key = "Audio_" + type;
		return CPlayerPrefs.GetFloat(key, defaultVolume);
	}

	//-------------------------------------------------
	public static void SetVolume(EAudioType type, float volume)
	{
		string key = "Audio_" + type;
		CPlayerPrefs.SetFloat(key, volume, CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static bool TryGetLeaderboardEntry(int worldId, int levelId, out WebDataLevelGet.Entry[] entries)
	{
		// On a false return, entries is an empty array rather than null, so callers can iterate it
		// either way.
		entries = new WebDataLevelGet.Entry[0];
		string json = CPlayerPrefs.GetString("Leaderboard_" + worldId + "x" + levelId, string.Empty);
		if(string.IsNullOrEmpty(json))
		{
			return false;
		}
		// Entries round-trip through a WebDataLevelGet wrapper, the same type that
		// SetLeaderboardEntry serializes.
		WebDataLevelGet data = FFJson.Json.Deserialize<WebDataLevelGet>(json);
		entries = data.Entries;
		return true;
	}	

	//-------------------------------------------------
	public static bool HasLeaderboardEntry(int worldId, int levelId)
	{
		// Checks only that the key exists, while TryGetLeaderboardEntry also needs a non-empty
		// stored string.
		return CPlayerPrefs.HasKey("Leaderboard_" + worldId + "x" + levelId);
	}

	//-------------------------------------------------
	public static void SetLeaderboardEntry(int worldId, int levelId, WebDataLevelGet.Entry[] entries)
	{
		string key = "Leaderboard_" + worldId + "x" + levelId;
		string json = FFJson.Json.Serialize(new WebDataLevelGet(entries));
		CPlayerPrefs.SetString(key, json, CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static void SetLastPlayedLevel(int worldId, int levelId)
	{
		string worldKey = "LastPlayed_World_";
		string levelKey = "LastPlayed_Level_";

		// The keys carry no ids, so each call overwrites the single stored last-played pair.
		CPlayerPrefs.SetInt(worldKey, worldId, CPlayerPrefs.EPriority.Normal);
		CPlayerPrefs.SetInt(levelKey, levelId, CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static void GetLastPlayedLevel(out int worldId, out int levelId)
	{
		string worldKey = "LastPlayed_World_";
		string levelKey = "LastPlayed_Level_";

		// -1 for either id means nothing has been recorded yet.
		worldId = CPlayerPrefs.GetInt(worldKey, -1);
		levelId = CPlayerPrefs.GetInt(levelKey, -1);
	}

	//-------------------------------------------------
	public static int GetDailyRewardCount()
	{
		string key = "Daily_Reward";
		return CPlayerPrefs.GetInt(key, 0);
	}

	//-------------------------------------------------
	public static void SetDailyRewardCount(int count)
	{
		string key = "Daily_Reward";
		CPlayerPrefs.SetInt(key, count, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static bool GetHasAskedForNotificationPermission()
	{
		string key = "Notification_Permission";
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static void SetHasAskedForNotificationPermission(bool value)
	{
		string key = "Notification_Permission";
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static bool GetNotificationsEnabled()
	{
		string key = "Notification_Enabled";
		// Defaults to true, unlike most flags here, so notifications count as enabled until they
		// are turned off.
		return CPlayerPrefs.GetBoolean(key, true);
	}

	//-------------------------------------------------
	public static void SetNotificationsEnabled(bool value)
	{
		string key = "Notification_Enabled";
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static bool GetMapDailyHasShownFirstTime()
	{
		string key = "MapDaily_FirstTimeShown";
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static void SetMapDailyHasShownFirstTime(bool value)
	{
		string key = "MapDaily_FirstTimeShown";
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static bool GetHasBoughtProduct(string productId)
	{
		// The product id goes into the key exactly as given, between IAP_ and _Bought.
		string key = "IAP_" + productId + "_Bought";
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static void SetHasBoughtProduct(string productId, bool bought)
	{
		string key = "IAP_" + productId + "_Bought";
		CPlayerPrefs.SetBoolean(key, bought, CPlayerPrefs.EPriority.Normal);
	}
	
	//-------------------------------------------------
	public static ELanguage GetLanguage()
	{
		string key = "Language_Selected";
		// Without a saved choice, the numeric value of Unity's Application.systemLanguage is cast
		// to ELanguage.
		return  (ELanguage)CPlayerPrefs.GetInt(key, (int)UnityEngine.Application.systemLanguage);
	}

	//-------------------------------------------------
	public static void SetLanguage(ELanguage language)
	{
		string key = "Language_Selected";
		CPlayerPrefs.SetInt(key, (int)language, CPlayerPrefs.EPriority.Important);
	}


	//-------------------------------------------------
	public static bool GetHasShownShopCharacter()
	{
		string key = "ShopCharacter";
		return CPlayerPrefs.GetBoolean(key, false);
	}


	//-------------------------------------------------
	public static void SetHasShownShopCharacter(bool value)
	{
		string key = "ShopCharacter";
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static bool GetHasSeenEquipment(int equipmentId)
	{
		string key = "HasSeenEquipment_" + equipmentId;
		return CPlayerPrefs.GetBoolean(key, false);
	}

	//-------------------------------------------------
	public static void SetHasSeenEquipment(int equipmentId, bool value)
	{
		string key = "HasSeenEquipment_" + equipmentId;
		CPlayerPrefs.SetBoolean(key, value, CPlayerPrefs.EPriority.Normal);
	}

	#region Facebook

	//-------------------------------------------------
	public static void SetFacebookId(long id)
	{
		string key = "FB_Id";
		CPlayerPrefs.SetString(key, id.ToString(), CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static long GetFacebookId()
	{
		string key = "FB_Id";
		// The id is stored as text, so a missing key and unparseable text both give -1.
		string text = CPlayerPrefs.GetString(key, "-1");

		long id = 0;
		if (!long.TryParse(text, out id))
		{
			id = -1;
		}

		return id;
	}
	
	//-------------------------------------------------
	public static void SetFacebookAccessToken(string token)
	{
		CPlayerPrefs.SetString("FB_AccessToken", token, CPlayerPrefs.EPriority.Important);
	}

	//-------------------------------------------------
	public static string GetFacebookAccessToken()
	{
		// Returns an empty string when no token has been saved.
		return CPlayerPrefs.GetString("FB_AccessToken", string.Empty);
	}

	//-------------------------------------------------
	public static void SetFacebookImage(string path)
	{
		CPlayerPrefs.SetString("FB_Image", path, CPlayerPrefs.EPriority.Normal);
	}

	//-------------------------------------------------
	public static string GetFacebookImage()
	{
		return CPlayerPrefs.GetString("FB_Image", string.Empty);
	}

	#endregion
}
