/*
 * Shows level progress as a bar whose width grows as units are killed. Setup counts the level's
 * units and subscribes to LevelController events and to the TotalKilled statistic. Each kill
 * lowers the remaining count, and the bar is redrawn from total and remaining. Unloading the level
 * or destroying the bar removes the subscriptions, so Setup must be called again for the next
 * level.
 */
using UnityEngine;

public class UILevelProgress : MonoBehaviour
{
    [SerializeField]
    [Header("Fill")]
    private RectTransform fillRectTransform;

    private int total;
    private int remaining;

    private Vector2 originalSize = Vector2.zero;

    void Awake()
    {
        // The designed width is kept as the full-bar size.
        originalSize = fillRectTransform.sizeDelta;
    }

    void OnDestroy()
    {
        UnhookEvents();
    }

    public void Setup(Data.Level level, Data.LevelInfo levelInfo)
    {
        MonoSingleton<LevelController>.Instance.onLevelLoaded += OnLevelLoaded;
        MonoSingleton<LevelController>.Instance.onLevelUnloaded += OnLevelUnloaded;
        MonoSingleton<LevelController>.Instance.onLevelRestarted += OnLevelRestarted;
        MonoSingleton<LevelController>.Instance.onLevelRestartedFrom += OnLevelRestartedFrom;
        MonoSingleton<Game>.Instance.Statistics.TotalKilled.onValueChanged += OnValueChanged;

        remaining = total = level.GetUnitCount(levelInfo.Waves);
        RefreshValue();
    }

    void RefreshValue()
    {
        float percentage = 1f;
        // A level with no units counts as complete. E.g. total 20 and remaining 5 give 0.75, so
        // the fill is three quarters of its original width; the clamp keeps the value within 0 to
        // 1 if remaining goes negative.
        if (total != 0)
        {
            percentage = Mathf.Clamp01((float)(total - remaining) / total);
        }
        fillRectTransform.sizeDelta = new Vector2(originalSize.x * percentage, originalSize.y);
    }

    void OnValueChanged(int value)
    {
        // The new value is ignored; every change notification counts as one kill.
        remaining--;
        RefreshValue();
    }

    void OnLevelLoaded()
    {
        Data.Level level = MonoSingleton<LevelController>.Instance.CurrentLevel;
        Data.LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;

        remaining = total = level.GetUnitCount(levelInfo.Waves);
        RefreshValue();
    }

    void OnLevelRestarted()
    {
        remaining = total;
        RefreshValue();
    }

    void OnLevelRestartedFrom(int index)
    {
        Data.Level level = MonoSingleton<LevelController>.Instance.CurrentLevel;
        Data.LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;

        // Total stays the same, so the waves before index show as already done.
        remaining = level.GetUnitCountFrom(levelInfo.Waves, index);
        RefreshValue();
    }

    void OnLevelUnloaded()
    {
        UnhookEvents();
    }

    void UnhookEvents()
    {
        // The singletons may already be gone during teardown, hence the null checks.
        if (MonoSingleton<LevelController>.Instance != null)
        {
            MonoSingleton<LevelController>.Instance.onLevelLoaded -= OnLevelLoaded;
            MonoSingleton<LevelController>.Instance.onLevelRestarted -= OnLevelRestarted;
            MonoSingleton<LevelController>.Instance.onLevelUnloaded -= OnLevelUnloaded;
            MonoSingleton<LevelController>.Instance.onLevelRestartedFrom -= OnLevelRestartedFrom;
        }

        if (MonoSingleton<Game>.Instance != null &&
            MonoSingleton<Game>.Instance.Statistics != null)
        {
            MonoSingleton<Game>.Instance.Statistics.TotalKilled.onValueChanged -= OnValueChanged;
        }
    }
}
