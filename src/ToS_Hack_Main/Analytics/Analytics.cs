/*
 * Singleton front end for game analytics. On the instance, Awake makes the object persistent,
 * creates a child GameObject with the backend chosen by type (Flurry is the only one), starts its
 * session with the API key for the running platform, and counts app sessions. The static Log
 * methods build string parameter dictionaries and send them through the LogEvent overloads. Those
 * overloads forward to the backend only while an instance exists and currentType is not None;
 * otherwise each call is dropped. currentType stays or returns to None when type is None, when the
 * build is a debug build with disableInDevelopmentMode set, or when the platform has no key.
 */
using UnityEngine;
using System.Collections.Generic;

public class Analytics : MonoSingleton<Analytics>
{
    public enum EType : byte
    {
        None = 0,
        Flurry = 1
    }

    #region Static part

    #region Events

    /// <summary>
    /// The guard checks currentType, not currentAnalytics. RemoveAnalytics clears currentType but
    /// leaves the field pointing at the destroyed component.
    /// </summary>
    public static void LogEvent(string eventName)
    {
        if (Instance != null && Instance.currentType != EType.None)
        {
            Instance.currentAnalytics.LogEvent(eventName);
        }
    }

    public static void LogEvent(string eventName, bool isTimed)
    {
        if (Instance != null && Instance.currentType != EType.None)
        {
            Instance.currentAnalytics.LogEvent(eventName, isTimed);
        }
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        if (Instance != null && Instance.currentType != EType.None)
        {
            Instance.currentAnalytics.LogEvent(eventName, parameters);
        }
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        if (Instance != null && Instance.currentType != EType.None)
        {
            Instance.currentAnalytics.LogEvent(eventName, parameters, isTimed);
        }
    }

    public static void EndTimedEvent(string eventName)
    {
        if (Instance != null && Instance.currentType != EType.None)
        {
            Instance.currentAnalytics.EndTimedEvent(eventName);
        }
    }

    public static void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        if (Instance != null && Instance.currentType != EType.None)
        {
            Instance.currentAnalytics.EndTimedEvent(eventName, parameters);
        }
    }
    #endregion
    /// <summary>
    /// Every parameter value is a string, so numeric ids are converted with ToString; id 12 is sent
    /// as "12".
    /// </summary>
    public static void LogConsumableUsed(int id, string analyticsName)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(2);
        parameters.Add("ID", id.ToString());
        parameters.Add("Product", analyticsName);
        LogEvent("Consumable_Used", parameters);
    }
    public static void LogConsumablePurchase(int id, string analyticsName)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(2);
        parameters.Add("ID", id.ToString());
        parameters.Add("Product", analyticsName);
        LogEvent("Consumable_Product", parameters);
    }
    public static void LogConsumableUpgrade(int id, int level, string analyticsName)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(3);
        parameters.Add("ID", id.ToString());
        parameters.Add("Level", level.ToString());
        parameters.Add("Product", analyticsName);
        LogEvent("Consumable_Upgrade", parameters);
    }
    public static void LogFacebookLogin()
    {
        LogEvent("Facebook_Login");
    }
    public static void LogLevelRevivePrice(int price)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Price", price.ToString());
        LogEvent("Level_Revive_Price", parameters);
    }
    /// <summary>
    /// The level code packs world and level into one number, worldId * 1000 + levelId, padded to at
    /// least four digits. World 2, level 15 gives "2015"; world 0, level 7 gives "0007".
    /// </summary>
    public static void LogLevelStarted(int worldId, int levelId)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Level", (worldId * 1000 + levelId).ToString("0000"));
        LogEvent("Level_Started", parameters);
    }
    public static void LogLevelCompleted(int worldId, int levelId)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Level", (worldId * 1000 + levelId).ToString("0000"));
        LogEvent("Level_Completed", parameters);
    }
    public static void LogLevelFailed(int worldId, int levelId)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Level", (worldId * 1000 + levelId).ToString("0000"));
        LogEvent("Level_Failed", parameters);
    }
    /// <summary>
    /// Uses the same level code as LogLevelStarted.
    /// </summary>
    public static void LogLevelContinue(int worldId, int levelId)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Level", (worldId * 1000 + levelId).ToString("0000"));
        LogEvent("Level_Continue", parameters);
    }

    /// <summary>
    /// Sends two events. Purchase_IAP carries the product id. A per-product event, named
    /// Purchase_IAP_ followed by the id, carries the level code of the last unlocked level, or
    /// "0000" when none is unlocked.
    /// </summary>
    public static void LogIapPurchase(string productId)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("ID", productId);
        LogEvent("Purchase_IAP", parameters);
        Data.LevelInfo lastLevel = DataStorage.Worlds.GetLastUnlocked();
        string progressString = "0000";
        if (lastLevel != null)
        {
            progressString = (lastLevel.WorldId * 1000 + lastLevel.Id).ToString("0000");
        }
        // A fresh dictionary, so the second event carries only the Level entry and not the ID.
        parameters = new Dictionary<string, string>(1);
        parameters.Add("Level", progressString);
        LogEvent("Purchase_IAP_" + productId, parameters);
    }

    /// <summary>
    /// Uses the same progress code as LogIapPurchase: the last unlocked level, or "0000" when
    /// GetLastUnlocked returns null.
    /// </summary>
    public static void LogIncentiveVideo()
    {
        Data.LevelInfo lastLevel = DataStorage.Worlds.GetLastUnlocked();
        string progressString = "0000";
        if (lastLevel != null)
        {
            progressString = (lastLevel.WorldId * 1000 + lastLevel.Id).ToString("0000");
        }

        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Level", progressString);
        LogEvent("Watch_Incentive_Video", parameters);
    }

    public static void LogWeaponPurchase(int id, string analyticsName)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(2);
        parameters.Add("ID", id.ToString());
        parameters.Add("Product", analyticsName);
        LogEvent("Purchase_Weapon", parameters);
    }
    public static void LogOutfitPurchase(int id, string analyticsName)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(2);
        parameters.Add("ID", id.ToString());
        parameters.Add("Product", analyticsName);
        LogEvent("Purchase_Outfit", parameters);
    }
    /// <summary>
    /// Logs the stored count before incrementing it, then saves the incremented value. With 3
    /// stored, the event carries "3" and 4 is saved for the next call.
    /// </summary>
    public static void LogDailyReward()
    {
        int reward = Prefs.GetDailyRewardCount();
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Daily_Reward", reward.ToString());
        LogEvent("Daily_Reward", parameters);
        Prefs.SetDailyRewardCount(++reward);
    }
    /// <summary>
    /// This overload uses a different event name from the parameterless one and does not touch the
    /// stored counter.
    /// </summary>
    public static void LogDailyReward(int day)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(1);
        parameters.Add("Day", day.ToString());
        LogEvent("Daily_Reward_Day", parameters);
    }
    public static void LogRewardVideo()
    {
        LogEvent("Reward_Video");
    }
    public static void LogEnergyPurchase()
    {
        LogEvent("Energy_Purchase");
    }
    public static void LogFreeEnergyPurchase()
    {
        LogEvent("Energy_Free");
    }
    /// <summary>
    /// The level is appended to the name, so analyticsName "Kills" with value 2 is sent as
    /// "Kills_2".
    /// </summary>
    public static void LogAchievementUnlocked(string analyticsName, uint value)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(2);
        parameters.Add("Unlocked", analyticsName + "_" + value);
        LogEvent("Achievement_Unlocked", parameters);
    }

    public static void LogSocialGiftSent()
    {
        LogEvent("SocialGift_Sent");
    }
    
    public static void LogSocailGiftClaimed()
    {
        LogEvent("SocialGift_Claimed");
    }

    /// <summary>
    /// Increments the persisted session counter on every call but only logs from the second session
    /// on. The first launch stores 1 and sends nothing; the fifth sends Value "5".
    /// </summary>
    private static void LogAppSessionStarted()
    {
        int sessions = CPlayerPrefs.GetInt("GameSessionCount", 0);
        ++sessions;
        CPlayerPrefs.SetInt("GameSessionCount", sessions, CPlayerPrefs.EPriority.Normal);

        if (sessions > 1)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>(2);
            parameters.Add("Value", sessions.ToString());
            LogEvent("GameSessionCount", parameters);
        }
    }
    #endregion

    #region Members
    [SerializeField]
    [Header("Options")]
    private bool disableInDevelopmentMode = false;

    [SerializeField]
    [Header("Type")]
    private EType type = EType.Flurry;

    #region Hidden fields
    /// <summary>
    /// These are serialized, so a value saved with the scene can already be present when Awake
    /// runs. Awake removes such a backend before adding a new one.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private AbstractAnalytic currentAnalytics = null;

    [SerializeField]
    [HideInInspector]
    private EType currentType = EType.None;
    #endregion

    /// <summary>
    /// One key per platform family; TryStartSession picks among them, and an empty key leaves
    /// analytics off on that platform.
    /// </summary>
    [SerializeField]
    [Header("Keys")]
    private string iosApiKey = string.Empty;

    [SerializeField]
    private string androidApiKey = string.Empty;

    [SerializeField]
    private string wsaApiKey = string.Empty;

    [SerializeField]
    private string blackberryApiKey = string.Empty;

    [SerializeField]
    private string osxApiKey = string.Empty;

    [SerializeField]
    private string windowsApiKey = string.Empty;

    #endregion

    #region Methods

    #region Monobehaviour
    /// <summary>
    /// Any object that is not the singleton instance returns right after base.Awake and skips all
    /// setup.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (!Instance.Equals(this))
        {
            return;
        }

        DontDestroyOnLoad(gameObject);

        if (currentType != EType.None)
        {
            RemoveAnalytics();
        }

        AddAnalytics();

        // Runs after the backend is added, so the session count event can reach it.
        LogAppSessionStarted();
    }

    /// <summary>
    /// Only the instance runs base.OnDestroy and ends the backend session.
    /// </summary>
    protected override void OnDestroy()
    {
        if (!IsInstance(this))
        {
            return;
        }

        base.OnDestroy();

        if (currentAnalytics != null)
        {
            currentAnalytics.EndSession();
        }
    }
    #endregion

    /// <summary>
    /// One-time backfill guarded by the Analytics_Achievements pref. For each achievement with
    /// UseAnalytics it logs one unlock per level reached, so CurrentLevel 3 sends values 1, 2 and
    /// 3. The flag is set after the loop whether or not a backend was active to receive the events.
    /// </summary>
    public void HandleMissingEvents()
    {
        //logging achievements for old players without analytics events
        if (CPlayerPrefs.GetBoolean("Analytics_Achievements", false) == false)
        {
            for (int a = 0; a < DataStorage.Achievements.Count; a++)
            {
                Data.Achievement achievement = DataStorage.Achievements.GetAt(a);
                if (!achievement.UseAnalytics)
                {
                    continue;
                }

                for (int i = 0; i < achievement.CurrentLevel; i++)
                {
                    LogAchievementUnlocked(achievement.AnalyticsName, (uint)(i + 1));
                }

            }
            CPlayerPrefs.SetBoolean("Analytics_Achievements", true, CPlayerPrefs.EPriority.Normal);
        }
    }

    #region Private
    /// <summary>
    /// Leaves currentType at None, and so analytics off, when type is None or when
    /// disableInDevelopmentMode is set in a debug build.
    /// </summary>
    private void AddAnalytics()
    {
        if (type == EType.None)
        {
            return;
        }

        if (disableInDevelopmentMode && Debug.isDebugBuild)
        {
            return;
        }

        // The backend lives on a child object named after the type, so RemoveAnalytics can destroy
        // it without touching this object.
        GameObject analyticsRoot = new GameObject(type.ToString());
        analyticsRoot.transform.parent = transform;

        // Set before the session starts, because TryStartSession logs it and RemoveAnalytics
        // checks it.
        currentType = type;

        if (type == EType.Flurry)
        {
            currentAnalytics = analyticsRoot.AddComponent<AnalyticFlurry>();
        }

        // A failed start means no key for this platform, so the backend is torn down again.
        if (currentAnalytics != null && !TryStartSession())
        {
            RemoveAnalytics();
        }
    }

    /// <summary>
    /// Ends the session, marks analytics off and destroys the child object. When analytics is
    /// already off it does nothing.
    /// </summary>
    private void RemoveAnalytics()
    {
        if (currentType != EType.None)
        {
            currentAnalytics.EndSession();
            currentType = EType.None;
            Destroy(currentAnalytics.gameObject);
        }
    }

    private bool TryStartSession()
    {
        string key = string.Empty;
        // Several Unity platforms share one key: all OSX players use osxApiKey, and Windows Store
        // and Windows Phone players use wsaApiKey. Any platform not listed, including the editors,
        // gets no key.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                key = androidApiKey;
                break;
            case RuntimePlatform.BlackBerryPlayer:
                key = blackberryApiKey;
                break;
            case RuntimePlatform.IPhonePlayer:
                key = iosApiKey;
                break;
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
                key = osxApiKey;
                break;
            case RuntimePlatform.WSAPlayerX86:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.WP8Player:
                key = wsaApiKey;
                break;
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                key = windowsApiKey;
                break;
            default:
                break;
        }

        if (!string.IsNullOrEmpty(key))
        {
            currentAnalytics.StartSession(key);
            Debug.Log("Analytics started <" + currentType + ">");
        }

        return !string.IsNullOrEmpty(key);
    }
    #endregion
    #endregion
}
