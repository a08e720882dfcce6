/*
 * Shows completed achievements one at a time. Achievements reported by the achievement manager are
 * queued. Each frame the next one is dequeued only when no animation from the previous
 * notification is still running. The running-animation counter goes up once per modifier when a
 * notification starts and goes down on each modifier's completion event. A notification therefore
 * ends only when every modifier has reported back.
 */
#region Using Directives

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// Class controlling the form displaying achievement notifications.
/// </summary>
public class UIFormAchievementNotification : UIForm
{
    #region Editor Properties

    [Header("Texts")]
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text descriptionText;

    [Header("Animations")]
    [SerializeField]
    private UIModifier[] animations = new UIModifier[] { };

    #endregion
    #region Fields

    /// <summary>
    /// Number of modifiers whose animation has started but not yet completed; zero means the form
    /// may show the next queued achievement.
    /// </summary>
    private int count = 0;

    private Queue<Data.Achievement> queue = new Queue<Data.Achievement>();

    #endregion
    #region Monobehaviour Functions
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.onAchievementCompleted += OnAchievementCompleted;
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        
        // Completion handlers are attached before any notification can start, so every Go issued
        // in Set is matched by a decrement here.
        for (int i = 0; i < animations.Length; ++i)
        {
            var animation = animations[i];
            
            animation.onComplete += OnAnimationComplete;
            animation.Reset(false);
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.onAchievementCompleted -= OnAchievementCompleted;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Nothing is dequeued while any modifier is still animating, so achievements completed in
        // quick succession wait their turn in arrival order.
        if (queue.Count != 0 && count == 0)
        {
            Set(queue.Dequeue());
        }
    }

    #endregion
    #region Public Functions

    private void Set(Data.Achievement achievement)
    {
        string text = string.Empty;

        // Falls back to the raw name when no localized entry exists, so an untranslated
        // achievement still shows a title.
        if (!Localization.TryGet(achievement.Name, out text))
        {
            text = achievement.Name;
        }

        titleText.text = text;
        descriptionText.text = achievement.GetDescription();

        for (int i = 0; i < animations.Length; ++i)
        {
            // The counter is raised before the modifier starts, so it stays balanced even if
            // completion is raised during Go.
            ++count;

            var modifier = animations[i];
            
            modifier.Reset(false);
            modifier.Go(false, false);
        }

        UIAudioController.Instance.PlaySfx(audioOpen);
    }
    
    #endregion
    #region Private Functions

    private void OnAchievementCompleted(Data.Achievement achievement)
    {
        queue.Enqueue(achievement);
    }

    private void OnAnimationComplete(UIModifier modifier)
    {
        --count;
    }
    
    #endregion
}
