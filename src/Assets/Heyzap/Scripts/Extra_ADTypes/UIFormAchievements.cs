/*
 * Builds a horizontally scrolling list with one UIAchievement entry per item in
 * DataStorage.Achievements, places the entries by hand, and controls which entries stay active as
 * the form shows and hides. Awake creates the entries, sizes the content to fit them and lays them
 * out left to right. It also subscribes to AchievementManager value changes and to the back
 * button. On hide, only entries that intersect the scroll viewport stay active. When the show
 * animation completes, all entries are reactivated and input returns. The view then scrolls to the
 * first claimable entry, or once to the first unfinished one. After a reward claim it scrolls
 * again, but only when no entry is still animating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFormAchievements : UIForm
{
    /// <summary>
    /// Parent of every entry; CalculateContentWidth sets its width so the scroll rect can reach the
    /// last entry.
    /// </summary>
    [SerializeField]
    [Header("Content")]
    RectTransform                       contentTransform        = null;
    [SerializeField]
    UIHorizontalScrollRect              contentScrollRect       = null;
    [SerializeField]
    UIAchievement                       achievementPrefab       = null;

    [Header("Button")]
    [SerializeField]
    UIButton                            buttonBack              = null;
    [SerializeField]
    UIGameServicesContent               buttonGameService       = null;
    [SerializeField]
    CanvasGroup                         canvasGroup             = null;

    /// <summary>
    /// spacing, leftPadding and yPos feed both CalculateContentWidth and SetLayout, so the content
    /// width and the entry positions stay consistent.
    /// </summary>
    [SerializeField]
    [Header("Layout Properties")]
    float                               spacing                 = 32;
    [SerializeField]
    float                               leftPadding             = 32;
    [SerializeField]
    float                               yPos                    = -221;

    /// <summary>
    /// Same order as DataStorage.Achievements.GetArray(); empty until Awake runs.
    /// </summary>
    UIAchievement[]                     achievements            = new UIAchievement[0];
    /// <summary>
    /// Entries that intersected the viewport at the last Start or hide; only these stay active
    /// while the form is hidden.
    /// </summary>
    UIAchievement[]                     lastVisibleAchievements = new UIAchievement[0];

    /// <summary>
    /// Stays false until a completed show finds nothing claimable, so auto-scrolling to claimables
    /// keeps happening on every show until then.
    /// </summary>
    bool                                hasBeenOpen             = false;

    protected override void Awake()
    {
        base.Awake();

        // Order matters: width and layout both read the achievements array, and SetLayout reads
        // achievements[0], so no data items means an index exception here.
        CreateAchievements();
        CalculateContentWidth();
        SetLayout();

        contentScrollRect.horizontalNormalizedPosition = 0.0f;

        // The flag always ends up true, so the game services button is always activated.
        var active = false;
        active = true;

        buttonGameService.gameObject.SetActive(active);

        // Removed again in OnDestroy so the manager does not call into a destroyed form.
        MonoSingleton<AchievementManager>.Instance.onValueChanged += OnAchievementValueChanged;
        buttonBack.onClicked += OnBackButtonClicked;
    }

    protected override void Start()
    {
        base.Start();

        // Deactivates entries outside the viewport from the first frame, matching the state
        // AsyncEnable leaves behind on hide.
        lastVisibleAchievements = GetVisibleAchievements();

        for (var i = 0; i < achievements.Length; ++i)
        {
            var isVisible = false;

            for (var j = 0; j < lastVisibleAchievements.Length; ++j)
            {
                if (lastVisibleAchievements[j] == achievements[i])
                {
                    isVisible = true;
                }
            }

            achievements[i].gameObject.SetActive(isVisible);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (MonoSingleton<AchievementManager>.Instance != null)
        {
            MonoSingleton<AchievementManager>.Instance.onValueChanged -= OnAchievementValueChanged;
        }
    }

    void CreateAchievements()
    {
        // Sized from Count but filled from GetArray, so both must report the same length.
        achievements = new UIAchievement[DataStorage.Achievements.Count];

        var data = DataStorage.Achievements.GetArray();

        for (var i = 0; i < data.Length; ++i)
        {
            var item        = data[i];
            var achievement = Instantiate(achievementPrefab);

            achievement.Set(item);
            achievement.onClaimRewardCompleted += OnAchievementClaimRewardCompleted;

            var rect = achievement.GetComponent<RectTransform>();

            rect.SetParent(contentTransform);
            // SetParent keeps world scale by default; resetting local scale makes the entry take
            // the content's scale.
            rect.localScale = Vector3.one;

            achievements[i] = achievement;
        }
    }

    void CalculateContentWidth()
    {
        float width         = 0;
        var   layoutElement = achievementPrefab.GetComponent<LayoutElement>();

        // Example: minWidth 300, 4 entries, spacing 32, padding 32 gives 1200 + 96 + 32 = 1328.
        // Mathf.Max stops zero entries from subtracting a spacing.
        width += layoutElement.minWidth * achievements.Length;
        width += spacing * Mathf.Max(0, achievements.Length - 1);
        width += leftPadding;

        contentTransform.sizeDelta  = new Vector2(width, contentTransform.sizeDelta.y);
    }

    void SetLayout()
    {
        var   offset        = leftPadding;
        // The first entry's LayoutElement sizes every entry, while CalculateContentWidth uses the
        // prefab's; both come from the same prefab.
        var   layoutElement = achievements[0].GetComponent<LayoutElement>();

        for (int i = 0; i < achievements.Length; ++i)
        {
            var achievement         = achievements[i];
            var achievementRect     = achievement.GetComponent<RectTransform>();
            // With minWidth 300 and spacing 32, x positions run 32, 364, 696, and so on.
            achievementRect.anchoredPosition   = new Vector2(offset, yPos);
            offset                  += layoutElement.minWidth + spacing;

            achievementRect.sizeDelta = new Vector2(layoutElement.minWidth, layoutElement.minHeight);
        }
    }

    /// <summary>
    /// Linear search by Id; returns null when no entry matches.
    /// </summary>
    UIAchievement GetAchievement(int id)
    {
        for (int i = 0; i < achievements.Length; ++i)
        {
            UIAchievement achievement = achievements[i];

            if (achievement.Id == id)
            {
                return achievement;
            }
        }

        return null;
    }

    int GetFirstUnfinished()
    {
        for (int i = 0; i < achievements.Length; ++i)
        {
            if (!achievements[i].IsCompleted)
            {
                return i;
            }
        }

        // When every entry is completed this returns the last index, so -1 comes back only for an
        // empty list.
        return (achievements.Length - 1);
    }

    int GetFirstClaimable()
    {
        for (int i = 0; i < achievements.Length; ++i)
        {
            if (achievements[i].IsClaimable)
            {
                return i;
            }
        }
            
        // -1 means no entry is claimable; HasClaimable and MoveToFirstClaimable test for it.
        return -1;
    }

    public bool HasClaimable()
    {
        return !(GetFirstClaimable() == -1);
    }

    public int ClaimableCount()
    {
        var count = 0;

        for (var i = 0; i < achievements.Length; ++i)
        {
            count += achievements[i].IsClaimable ? 1 : 0;
        }

        return count;
    }

    bool MoveToFirstClaimable()
    {
        var claimableIdx    = GetFirstClaimable();
        // Scrolling is skipped with one entry or none; the return value tells OnAnimationCompleted
        // whether to fall back to the first unfinished entry.
        var canScroll       = claimableIdx != -1 && achievements.Length > 1;

        if (canScroll)
        {
            var ach             = achievements[claimableIdx];
            var achRect         = ach.GetComponent<RectTransform>();
            var contentRect       = contentScrollRect.GetComponent<RectTransform>();
            // Centers the entry in the viewport: (entry x + half entry width - half viewport
            // width) / content width. Example: x 364, width 300, viewport 800, content 1328 gives
            // (364 + 150 - 400) / 1328 ≈ 0.086, clamped to 0..1.
            var delta           = (achRect.anchoredPosition.x + (achRect.sizeDelta.x * 0.5f) - (contentRect.sizeDelta.x * 0.5f)) / contentTransform.sizeDelta.x;

            contentScrollRect.SetTarget(Mathf.Clamp01(delta));
        }

        return canScroll;
    }

    void MoveToFirstUnfinished()
    {
        var unfinishedIdx   = GetFirstUnfinished();

        // The -1 check only matters for an empty list, which the length check already excludes.
        if (unfinishedIdx != -1 && achievements.Length > 1)
        {
            var ach             = achievements[unfinishedIdx];
            var achRect         = ach.GetComponent<RectTransform>();
            var contentRect       = contentScrollRect.GetComponent<RectTransform>();
            var delta           = (achRect.anchoredPosition.x + (achRect.sizeDelta.x * 0.5f) - (contentRect.sizeDelta.x * 0.5f)) / contentTransform.sizeDelta.x;

            contentScrollRect.SetTarget(Mathf.Clamp01(delta));
        }
    }

    /// <summary>
    /// Compares world-space boxes with z flattened. The viewport box is centered on its transform
    /// position, and each entry box is shifted right by half its width. An entry counts as visible
    /// if any part overlaps.
    /// </summary>
    UIAchievement[] GetVisibleAchievements()
    {
        var visibleAchievements = new ArrayList();

        var contentRect               = contentScrollRect.GetComponent<RectTransform>();

        var position            = new Vector3(contentRect.position.x, contentRect.position.y, 0.0f);
        var size                = contentRect.TransformVector(contentRect.rect.size);
        var contentBounds       = new Bounds(position, new Vector3(size.x, size.y, 0.0f));

        for (var i = 0; i < achievements.Length; ++i)
        {
            var achievement         = achievements[i];
            var achievementRect     = achievement.GetComponent<RectTransform>();

            size        = achievementRect.TransformVector(achievementRect.rect.size);
            position    = new Vector3(achievementRect.position.x, achievementRect.position.y, 0.0f) + new Vector3(size.x * 0.5f, 0.0f);

            var bounds = new Bounds(position, size);

            if (contentBounds.Intersects(bounds))
            {
                visibleAchievements.Add(achievements[i]);
            }
        }

        var visibleArray = new UIAchievement[visibleAchievements.Count];
        for (var i = 0; i < visibleArray.Length; ++i)
        {
            visibleArray[i] = (UIAchievement)visibleAchievements[i];
        }

        return visibleArray;
    }

    /// <summary>
    /// Showing waits one frame, starts the base show and blocks input until OnAnimationCompleted
    /// restores it. Hiding takes a visibility snapshot and deactivates off-screen entries before
    /// the base hide.
    /// </summary>
    IEnumerator AsyncEnable(bool visible, bool immediately)
    {
        if (visible)
        {
            yield return new WaitForEndOfFrame();

            base.SetVisibility(visible, immediately);
            this.SetInputEnabled(false);
        }
        else
        {
            lastVisibleAchievements = GetVisibleAchievements();

            // Stops scroll inertia so the content does not move away from the snapshot just taken.
            contentScrollRect.velocity = Vector2.zero;

            for (var i = 0; i < achievements.Length; ++i)
            {
                var activeState = false;

                for (var j = 0; j < lastVisibleAchievements.Length; ++j)
                {
                    if (lastVisibleAchievements[j] == achievements[i])
                    {
                        activeState = true;
                        break;
                    }
                }

                achievements[i].gameObject.SetActive(activeState);
            }

            base.SetVisibility(visible, immediately);
        }
    }

    protected override void OnAnimationCompleted(bool visible)
    {
        base.OnAnimationCompleted(visible);

        if (visible)
        {
            for (var i = 0; i < achievements.Length; ++i)
            {
                var achievement = achievements[i];

                if (!achievement.gameObject.activeSelf)
                {
                    achievement.gameObject.SetActive(true);
                }
            }

            this.SetInputEnabled(true);

            if (!this.hasBeenOpen)
            {
                // hasBeenOpen is only set when nothing was claimable, so the unfinished-entry
                // fallback runs once.
                if (!MoveToFirstClaimable())
                {
                    hasBeenOpen = true;
                    MoveToFirstUnfinished();
                }
            }
        }
    }

    /// <summary>
    /// Waits for the last animating entry. It skips the scroll while the user is dragging, so a
    /// claim does not pull the view away from their hand.
    /// </summary>
    void OnAchievementClaimRewardCompleted(UIAchievement achievement)
    {
        for (int i = 0; i < achievements.Length; ++i)
        {
            if (achievements[i].IsAnimating)
            {
                return;
            }
        }

        if (!contentScrollRect.IsDragging && this.HasClaimable())
        {
            MoveToFirstClaimable();
        }
    }

    /// <summary>
    /// Reactivates hidden entries one per frame, spreading the activation cost. It then scrolls the
    /// same way as OnAnimationCompleted and restores input.
    /// </summary>
    IEnumerator DelayedActivation()
    {
        yield return new WaitForEndOfFrame();

        for (var i = 0; i < achievements.Length; ++i)
        {
            var uiAc = achievements[i];

            if (!uiAc.gameObject.activeSelf)
            {
                uiAc.gameObject.SetActive(true);
                yield return new WaitForEndOfFrame();
            }
        }

        if (!MoveToFirstClaimable() && !this.hasBeenOpen)
        {
            MoveToFirstUnfinished();
            hasBeenOpen = true;
        }

        this.SetInputEnabled(true);
    }

    void OnBackButtonClicked(object[] objs)
    {
        this.Close();
    }

    void OnAchievementValueChanged(Data.Achievement achievement)
    {
        // Updates are ignored while the form is visible; SetVisibility refreshes entries that are
        // still animating when the form is shown again.
        if (this.IsVisible)
        {
            return;
        }

        var uiEntry = GetAchievement(achievement.Id);

        if (uiEntry != null)
        {
            uiEntry.Refresh();
        }
    }

    /// <summary>
    /// Also toggles the optional CanvasGroup, so clicks and raycasts on the whole form are blocked
    /// while input is off.
    /// </summary>
    public override void SetInputEnabled(bool enabled, bool disableButtonFade = false)
    {
        base.SetInputEnabled(enabled, disableButtonFade);

        if (canvasGroup != null)
        {
            canvasGroup.interactable    = enabled;
            canvasGroup.blocksRaycasts  = enabled;
        }
    }

    public override void SetVisibility(bool visible, bool immediately = false)
    {
        if (visible)
        {
            for (var i = 0; i < achievements.Length; ++i)
            {
                var achievement = achievements[i];

                if (achievement.IsAnimating)
                {
                    achievement.Refresh();
                }
            }

            // The GameObject must be active before StartCoroutine can run on it. The hide path has
            // no yield, so it finishes within this call.
            this.gameObject.SetActive(true);
        }

        StartCoroutine(AsyncEnable(visible, immediately));
    }

    /// <summary>
    /// Editor debug view of GetVisibleAchievements' test: yellow for the viewport, green for
    /// intersecting entries, red for the rest.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        var contentRect               = contentScrollRect.GetComponent<RectTransform>();

        var position            = new Vector3(contentRect.position.x, contentRect.position.y, 0.0f);
        var size                = contentRect.TransformVector(contentRect.rect.size);

        Gizmos.color = Color.yellow;
        var contentBounds       = new Bounds(position, new Vector3(size.x, size.y, 0.0f));
        Gizmos.DrawWireCube(position, new Vector3(size.x, size.y, 0.0f));

        for (int i = 0; i < achievements.Length; ++i)
        {
            Gizmos.color = Color.red;

            var achievement         = achievements[i];
            var achievementRect     = achievement.GetComponent<RectTransform>();

            size                    = achievementRect.TransformVector(achievementRect.rect.size);
            position                = new Vector3(achievementRect.position.x, achievementRect.position.y) + new Vector3(size.x * 0.5f, 0.0f);

            var bounds = new Bounds(position, size);

            if (contentBounds.Intersects(bounds))
            {
                Gizmos.color = Color.green;
            }
                

            Gizmos.DrawWireCube(position, new Vector3(size.x, size.y, size.z));
        }
    }
}
