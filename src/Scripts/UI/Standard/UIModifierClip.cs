using UnityEngine;

/// <summary>
/// Play a clip consisting of multiple UIModifiers.
/// </summary>
public class UIModifierClip : MonoBehaviour
{
    /// <summary>
    /// List of modifiers of this clip.
    /// </summary>
    [Header("Modifiers")]
    [SerializeField]
    private UIModifier[] modifiers = new UIModifier[0];

    /// <summary>
    /// The root GameObject.
    /// </summary>
    [Header("Root")]
    [SerializeField]
    private GameObject rootObj;
    [SerializeField]
    private bool isReverse;

    /// <summary>
    /// Should the root be disabled when every modifiers of this clip are completed?
    /// </summary>
    [Header("Behaviour")]
    [SerializeField]
    private bool disableRootOnComplete;

    /// <summary>
    /// Tracks how many modifiers are still running.
    /// </summary>
    private int running = 0;

    private void Awake()
    {
        for(int i = 0; i < modifiers.Length; i++)
        {
            // Subscribed once here and removed in OnDestroy.
            modifiers[i].onComplete += OnModifierComplete;
        }
    }

    void OnDestroy()
    {
        for(int i = 0; i < modifiers.Length; i++)
        {
            UIModifier m = modifiers[i];
            if(m != null)
            {
                m.onComplete -= OnModifierComplete;
            }
        }
    }

    public void Play()
    {
        // Stopping first zeroes the counter, so a replay does not carry a stale count.
        Stop();

        rootObj.SetActive(true);
        for(int i = 0; i < modifiers.Length; i++)
        {
            UIModifier m = modifiers[i];
            m.Go(isReverse, false);
            // The root is disabled only after every started modifier has reported completion.
            // Looping modifiers never raise onComplete.
            ++running;
        }
    }

    public void Stop()
    {
        for(int i = 0; i < modifiers.Length; i++)
        {
            UIModifier m = modifiers[i];
            m.Reset();
        }

        // Reset raises no onComplete, so the counter is cleared here.
        running = 0;
    }

    private void OnModifierComplete(UIModifier modifier)
    {
        --running;

        if(disableRootOnComplete && running == 0)
            rootObj.SetActive(false);
    }
}
