/*
 * Persistent singleton that schedules Android local notifications for full energy and for the
 * daily reward when the app pauses or quits. On start and on resume it checks for and cancels
 * pending ones. Each notification element first computes its own delay. It is then turned into a
 * plugin configuration, or skipped if unusable. Update waits a delay after the player leaves the
 * game scene and then asks whether the notification permission prompt is due.
 */
using Prime31;
using UnityEngine;

public class LocalNotificationManager : MonoSingleton<LocalNotificationManager>
{
    [SerializeField]
    [Header("Notifications")]
    private EnergyNotification energyNotification;

    [SerializeField]
    private DailyNotification _dailyRewardNotification;

    [SerializeField]
    [Header("Show delay")]
    private float showDelay;

    private float sinceLoad;



    public DailyNotification DailyNotification
    {
        get
        {
            return _dailyRewardNotification;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // A second copy created by a later scene load returns here, so only the first instance
        // persists and touches notifications.
        if (!Instance.Equals(this))
        {
            return;
        }

        DontDestroyOnLoad(this);

        CheckForNotifications();

        CancelExistingNotifications();
    }

    private void Update()
    {
        if (MonoSingleton<SceneChanger>.Instance == null) return;

        if (MonoSingleton<SceneChanger>.Instance.PreviousScene == EScene.Game &&
            !MonoSingleton<SceneChanger>.Instance.IsLoading)
        {
            // The timer counts only while the previous scene is the game scene and no load is
            // running; any other state resets it.
            sinceLoad += Time.deltaTime;

            if (sinceLoad > showDelay)
            {
                // Once past the delay this runs every frame while the state holds, so the calls
                // below must stay cheap and repeat-safe.
                AskForNotificationPermission();
            }
        }
        else
        {
            sinceLoad = 0;
        }
    }

    protected override void OnDestroy()
    {
        // Only the real instance runs the base cleanup; a discarded duplicate skips it.
        if (!Instance.Equals(this))
        {
            return;
        }

        base.OnDestroy();
    }

    private void CheckForNotifications()
    {
        EtceteraAndroid.checkForNotifications();
    }

    //Clear any old notifications
    private void CancelExistingNotifications()
    {
        EtceteraAndroid.cancelAllNotifications();

        // Both ids are cancelled on their own as well, matching the requestCode used when
        // scheduling.
        EtceteraAndroid.cancelNotification(energyNotification.Id);
        EtceteraAndroid.cancelNotification(_dailyRewardNotification.Id);
    }

    //Set new notifications when paused, cancel existing ones when resumed
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SetNotifications();
        }
        else
        {
            CheckForNotifications();

            CancelExistingNotifications();
        }
    }

    private void OnApplicationQuit()
    {
        SetNotifications();
    }

    #region Notifications

    public void SetNotifications()
    {
        if (!Prefs.GetNotificationsEnabled())
        {
            return;
        }

        if (CalculateNotifications())
        {
            SetAndroidNotifications();
        }
    }

    private bool CalculateNotifications()
    {
        var notificationSet = false;

        // The non-short-circuit | makes both elements compute their delay even when the first
        // succeeds.
        if (energyNotification.PrepareNotification() | _dailyRewardNotification.PrepareNotification())
        {
            notificationSet = true;
        }

        return notificationSet;
    }

    #region Android

    private void SetAndroidNotifications()
    {
        // Both are passed on, and SetConfig drops any element that cannot be scheduled.
        ScheduleAndroidNotification(energyNotification);
        ScheduleAndroidNotification(_dailyRewardNotification);
    }

    #region Schedule

    private void ScheduleAndroidNotification(LocalNotificationElement ln)
    {
        var config = SetConfig(ln);

        if (config != null)
        {
            EtceteraAndroid.scheduleNotification(config);
        }
    }

    #endregion

    #region Set

    private AndroidNotificationConfiguration SetConfig(LocalNotificationElement notification)
    {
        // An element is skipped when disabled, when its id is still the default -1, or when it has
        // no positive delay.
        if (!notification.ShouldSet || notification.Id == -1 || notification.SecondsFromNow <= 0)
        {
            return null;
        }

        return new AndroidNotificationConfiguration(
            notification.SecondsFromNow,
            notification.Title,
            notification.SubTitle,
            string.Empty)
        {
            smallIcon = notification.SmallIcon,

            largeIcon = notification.LargeIcon,

            requestCode = notification.Id,

            isGroupSummary = true,

            vibrate = true
        };
    }

    #endregion

    #endregion

    #endregion

    #region AskForPermission

    public void AskForNotificationPermission()
    {
        var worldId = DataStorage.Configuration.WorldNotificationId;

        var levelId = DataStorage.Configuration.LevelNotificationId;

        var lastUnlock = DataStorage.Worlds.GetLastUnlocked();

        // The prompt proceeds only once the last unlocked level is at or past the configured world
        // and level. With config world 2, level 5: last unlocked world 2, level 3 returns; world 3
        // at any level proceeds.
        if (worldId > lastUnlock.WorldId)
        {
            return;
        }

        if (worldId == lastUnlock.WorldId && levelId > lastUnlock.Id)
        {
            return;
        }

        RegisterNotifications();
    }

    public void RegisterNotifications()
    {
        // After the first call the flag is stored, so every later call returns at once.
        var register = Prefs.GetHasAskedForNotificationPermission();

        if (register)
        {
            return;
        }

        Prefs.SetHasAskedForNotificationPermission(true);
    }

    #endregion
}
