/*
 * Tracks a daily login reward whose day counter, collected flag and last-open time live in player
 * prefs and are shared through static members. Awake subscribes to backend progress loads and
 * rechecks whether the configured unlock level is open. Start, resuming from pause and every
 * Update call Refresh, which counts calendar days since the last open and then advances, keeps or
 * resets the day. While today's reward is uncollected, a coroutine waits for loading, the main
 * form and the narrator to clear, shows narrator text, then opens the daily reward form. Collect
 * pays out the configured product for the current day and notifies listeners.
 */
using System;
using UnityEngine;
using System.Collections;

public class DailyReward : MonoBehaviour
{
    public static Action onCollected;
    public static Action<bool> onUnlockedChanged;
    /// <summary>
    /// Reset to null in OnDestroy, so subscribers must register again after this component is
    /// recreated; the other two events keep their handlers.
    /// </summary>
    public static Action<int, bool> onDayChanged = null;

    /// <summary>
    /// Not persisted; CheckIsUnlocked recomputes it in Awake and after each backend progress load.
    /// Refresh does nothing while it is false.
    /// </summary>
    public static bool IsUnlocked { get; private set; }
    public static int Day
    {
        get
        {
            // Defaults to 1 and is used as a 1-based index into the configured daily content.
            return CPlayerPrefs.GetInt("Reward_Day", 1);
        }
        private set
        {
            CPlayerPrefs.SetInt("Reward_Day", value, CPlayerPrefs.EPriority.Normal);
        }
    }

    public static bool Collected
    {
        get
        {
            return CPlayerPrefs.GetBoolean("Reward_Collected", false);
        }
        private set
        {
            CPlayerPrefs.SetBoolean("Reward_Collected", value, CPlayerPrefs.EPriority.Normal);
        }
    }

    public static DateTime LastOpenTime
    {
        get
        {
            // Written only when Refresh sees at least one calendar day passed; GetDays compares
            // only its date part.
            return Prefs.GetDateTime("Reward_Time");
        }
        private set
        {
            Prefs.SetDateTime("Reward_Time", value, CPlayerPrefs.EPriority.Important);
        }
    }



    [SerializeField]
    [Header("Today")]
    [PALocalization]
    private string todayNarratorTextKey = string.Empty;
    [SerializeField]
    private float todayNarratorHideTime = 10f;



    #region MonoBehaviour

    #region Awake, Start, OnDestroy

    private void Awake()
    {
        MonoSingleton<WebBackendHandler>.Instance.onGetProgressCompleted += OnGetProgressCompleted;

        CheckIsUnlocked();
    }

    private void Start()
    {
        // A forced refresh applies state and fires onDayChanged even when no day has passed, so
        // listeners get the current day at startup.
        Refresh(true);
    }

    private void OnDestroy()
    {
        onDayChanged = null;

        if (MonoSingleton<WebBackendHandler>.Instance != null)
        {
            MonoSingleton<WebBackendHandler>.Instance.onGetProgressCompleted -= OnGetProgressCompleted;
        }
    }

    #endregion


    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (IsUnlocked)
            {
                Refresh(true);
            }
        }
    }

    private void Update()
    {
        // Runs every frame but only acts once the date changes, because an unforced Refresh needs
        // daysPassed above zero.
        Refresh(false);
    }

    #endregion

    #region Methods

    private void OnGetProgressCompleted()
    {
        CheckIsUnlocked();
    }

    public void Collect()
    {
        // Day is 1-based, so day 1 reads element 0.
        Data.DailyProduct product = DataStorage.Configuration.DailyContent[Day - 1];
        
        int softCurrency = product.GetSoftCurrency();
        int energy = product.GetEnergy();

        Data.DailyConsumable consumable = product.GetConsumable();
        int consumableAmount = consumable != null ? consumable.GetAmount() : 0;

        Collect(softCurrency, energy, consumable, consumableAmount);
    }

    public void Collect(int softCurrency, int energy, Data.DailyConsumable consumable, int consumableAmount)
    {
        Collected = true;

        Prefs.AddSoftCurrency(softCurrency);

        if (MonoSingleton<Energy>.Instance != null)
        {
            MonoSingleton<Energy>.Instance.AddEnergy(energy, true);
        }

        if (consumable != null)
        {
            Data.Consumable data = DataStorage.Consumables.Get(consumable.Id);

            if (data != null)
            {
                data.AddItems(consumableAmount);
            }
        }

        if (MonoSingleton<LocalNotificationManager>.Instance != null)
        {
            // Passes the last open time to the daily notification before the notifications are
            // registered again.
            MonoSingleton<LocalNotificationManager>.Instance.DailyNotification.SetLastActivationTime(LastOpenTime);
            MonoSingleton<LocalNotificationManager>.Instance.RegisterNotifications();
        }

        Analytics.LogDailyReward(Day);

        if (onCollected != null)
        {
            onCollected();
        }
    }

    public void Refresh(bool forceRefresh)
    {
        if (!IsUnlocked)
        {
            return;
        }

        int daysPassed = GetDays();

        if(daysPassed > 0 || forceRefresh)
        {
            SetRefreshed(daysPassed);
        }
    }

    private void SetRefreshed(int daysPassed)
    {
        // A clock set back gives a negative count; treating it as zero leaves day and collected
        // state as they are.
        if (daysPassed < 0)
        {
            daysPassed = 0;
        }

        int count = DataStorage.Configuration.DailyContent.Length;
        int day = Day;

        // Example: day 3 collected yesterday gives day 4; if it was not collected it stays 3. With
        // 7 entries, day 7 clamps to 7, so the last reward repeats.
        if (daysPassed == 1)
        {
            if (Collected)
            {
                day = Mathf.Clamp(day + 1, 1, count);
            }

            Collected = false;
        }
        else if (daysPassed > 1)
        {
            // Missing more than one calendar day restarts the streak at day 1.
            day = 1;

            Collected = false;
        }

        if (daysPassed > 0)
        {
            LastOpenTime = DateTime.Now;
        }

        // Also runs on a forced refresh with zero days passed, so the reward sequence is offered
        // at startup and on resume while today's reward is uncollected.
        if (!Collected)
        {
            StartCoroutine(DoHandleDailyChest());
        }

        Day = day;

        if (onDayChanged != null)
        {
            onDayChanged(Day, Collected);
        }

        if (MonoSingleton<LocalNotificationManager>.Instance != null)
        {
            MonoSingleton<LocalNotificationManager>.Instance.DailyNotification.SetLastActivationTime(LastOpenTime);
        }
    }

    private void CheckIsUnlocked()
    {
        bool prev = IsUnlocked;

        Data.World world = DataStorage.Worlds.Get(DataStorage.Configuration.DailyUnlockWorldId);

        if (world != null)
        {
            Data.LevelInfo info = world.Get(DataStorage.Configuration.DailyUnlockLevelId);

            // If the world is not found, IsUnlocked keeps its previous value.
            IsUnlocked = info != null && info.IsUnlocked;
        }

        // Listeners are told only about changes, not about every check.
        if (prev != IsUnlocked)
        {
            if (onUnlockedChanged != null)
            {
                onUnlockedChanged(IsUnlocked);
            }
        }
    }

    #endregion

    public static TimeSpan GetTimeTillNext()
    {
        DateTime now = DateTime.Now;
        // Time until local midnight; at 18:30 this is 5:30.
        TimeSpan timeTillNextDay = new TimeSpan(24, 0, 0) - now.TimeOfDay;

        int daysPassed = GetDays();

        // When the last open time lies in the future, the remaining days are added: at 18:30 with
        // daysPassed -2 this gives 5:30 plus 48 hours. The Days check leaves out exactly midnight,
        // where the span is a full 24 hours.
        if (daysPassed < 0 && timeTillNextDay.Days == 0)
        {
            timeTillNextDay = timeTillNextDay.Add(new TimeSpan(-daysPassed * 24, 0, 0));
        }

        return timeTillNextDay;
    }

    private static int GetDays()
    {
        DateTime now = DateTime.Now;
        // Dropping the time of day means 23:59 yesterday to 00:01 today counts as one day.
        now = new DateTime(now.Year, now.Month, now.Day);
        DateTime lastTime = LastOpenTime;
        lastTime = new DateTime(lastTime.Year, lastTime.Month, lastTime.Day);
        return (now - lastTime).Days;
    }

    private IEnumerator DoHandleDailyChest()
    {
        UIFormDailyReward uiDaily = MonoSingleton<UIManager>.Instance.GetForm<UIFormDailyReward>();

        // Stops if the daily form is already open.
        if (uiDaily.IsVisible)
        {
            yield break;
        }

        while (LoadingScreenPlay.Instance != null && LoadingScreenPlay.Instance.gameObject.activeSelf)
        {
            yield return null;
        }

        UIFormMain uiMain = MonoSingleton<UIManager>.Instance.GetForm<UIFormMain>();

        //wait for main to hide
        while (uiMain.IsVisible || MonoSingleton<UIManager>.Instance.IsRenderedAfter<UIFormNarrator>())
        {
            yield return null;
        }

        string text = string.Empty;

        // Falls back to showing the key itself as the text.
        if (!Localization.TryGet(todayNarratorTextKey, out text))
        {
            text = todayNarratorTextKey;
        }

        UIFormNarrator uiNpc = MonoSingleton<UIManager>.Instance.GetForm<UIFormNarrator>();
        uiNpc.Show(ENarrator.Marie, text, true, todayNarratorHideTime);

        //wait for npc to hide
        while (uiNpc.IsVisible)
        {
            yield return null;
        }

        uiDaily.SetVisibility(true, false);
    }
}
