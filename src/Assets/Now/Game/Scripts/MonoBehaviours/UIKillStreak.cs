/*
 * Plays a kill-streak banner: Set shows the decoration for a streak index, runs every child
 * UIModifier except the hide modifier, and plays a matching sound. For index 0, the modifier that
 * finishes last triggers OnShowFinished, which then runs the hide modifier. When the hide modifier
 * completes, all modifiers are reset and the object is deactivated. Other indices stay on screen
 * until Hide is called.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIKillStreak : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    [SerializeField]
    private UICanvasGroupModifier hideModifier;
    [Header("Kill streaks")]
    [SerializeField]
    private GameObject[] decorations = new GameObject[0];

    private UIModifier[] mods = new UIModifier[0];

    void Awake()
    {
        transform.position = Vector2.zero;
        RectTransform tr = GetComponent<RectTransform>();
        tr.localScale = Vector3.one;
        for (int i = 0; i < decorations.Length; ++i)
            decorations[i].SetActive(false);
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Set(int index)
    {
        canvasGroup.alpha = 1;
        transform.localPosition = Vector3.zero;

        for (int i = 0; i < decorations.Length; ++i)
            decorations[i].SetActive(i == index);

        float higherDelay = float.MinValue;
        int longestIndex = 0;
        // Modifiers are collected afresh on each call so that OnShowFinished resets this same set
        // later.
        mods = GetComponentsInChildren<UIModifier>();
        if (index == 0)
        {
            for (int i = 0; i < mods.Length; ++i)
            {
                UIModifier mod = mods[i];
                if (mod == hideModifier)
                    continue;
                // The modifier with the largest remaining delay plus duration ends last; e.g.
                // delay 0.2 plus duration 0.5 beats delay 0 plus duration 0.6.
                float delay = mod.DelayLeft + mod.Duration;
                if (delay > higherDelay)
                {
                    higherDelay = delay;
                    longestIndex = i;
                }
                mods[i].Go(false, false);
            }

            if (longestIndex >= 0 && longestIndex < mods.Length)
                mods[longestIndex].onComplete += OnShowFinished;
        }
        else
        {
            for (int i = 0; i < mods.Length; ++i)
            {
                if (mods[i] == hideModifier)
                    continue;
                mods[i].Go(false, false);
            }
        }

        // Index 0 maps to UIStreak2, and each higher index maps to the next enum value.
        EAudioClip clip = (EAudioClip)((byte)EAudioClip.UIStreak2 + index);
        if(MonoSingleton<UIAudioController>.Instance != null)
        MonoSingleton<UIAudioController>.Instance.PlaySfx(clip);
    }

    void OnShowFinished(UIModifier modifier)
    {
        if (modifier == hideModifier)
        {
            for (int i = 0; i < mods.Length; ++i)
                mods[i].Reset(false);
            gameObject.SetActive(false);
            return;
        }
        // Clearing onComplete first leaves OnShowFinished as the only handler on the hide
        // modifier.
        hideModifier.onComplete = null;
        hideModifier.Reset(false);
        hideModifier.onComplete += OnShowFinished;
        hideModifier.Go(false, false);
    }

    public void Hide(bool immediately = false)
    {
        hideModifier.onComplete += OnShowFinished;
        hideModifier.Reset(false);
        hideModifier.Go(false, immediately);
        // An immediate hide deactivates the object right away instead of waiting for the hide
        // modifier's callback.
        if (immediately)
            gameObject.SetActive(false);
    }
}
