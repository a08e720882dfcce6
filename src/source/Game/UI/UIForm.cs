/*
 * Base for screen forms that show and hide through UIModifier transitions. Each form registers
 * with UIManager in Awake. SetVisibility records the target state and routes to Show or Hide,
 * which either switch the GameObject at once or start every modifier whose object is active. Each
 * started modifier calls OnModifierComplete, and when the shared counter reaches zero,
 * OnAnimationCompleted enables input after a show or deactivates the GameObject after a hide.
 */
using System;
using UnityEngine;

public class UIForm : MonoBehaviour
{
    /// <summary>
    /// Pairs a modifier with the direction to play it in; Go resets it to the start of that
    /// direction before running. DelayLeft and Duration read 0 when no modifier is assigned.
    /// </summary>
    [Serializable]
    public struct VModifier
    {
        public bool isReverse;
        public UIModifier modifier;

        public float DelayLeft { get { return (modifier != null) ? modifier.DelayLeft : 0f; } }
        public float Duration { get { return (modifier != null) ? modifier.Duration : 0f; } }

        public void Go(bool isImmediate)
        {
            modifier.Reset(isReverse);
            modifier.Go(isReverse, isImmediate);
        }
    }

    /// <summary>
    /// Stays true while a hide animation runs, because the GameObject is deactivated only when that
    /// animation finishes.
    /// </summary>
    public bool IsVisible { get { return (_isVisible || gameObject.activeSelf); } }
    public bool IsInputEnabled { get { return _isInputEnabled; } }
    public bool IgnoreOrderLookup { get { return _ignoreOrderLookup; } }
    public bool IsClosable { get { return _isClosable; } }

    [SerializeField]
    private bool _ignoreOrderLookup = false;

    [SerializeField]
    private bool _isClosable = false;

    [Header("Audio")]
    [SerializeField]
    protected EAudioClip audioOpen = EAudioClip.None;
    [SerializeField]
    protected EAudioClip audioClose = EAudioClip.None;

    [Header("Options")]
    [SerializeField]
    private bool _isVisible = true;
    [SerializeField]
    private bool _isInputEnabled = true;

    [Header("Transition modifiers")]
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("showModifiers")]
    protected VModifier[] _showModifiers = new VModifier[0];
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("hideModifiers")]
    protected VModifier[] _hideModifiers = new VModifier[0];

    public VModifier[] ShowModifiers { get { return _showModifiers; } }
    public VModifier[] HideModifiers { get { return _hideModifiers; } }

    private int modifiersAnimating = 0;

    protected virtual void Awake()
    {
        // Registration happens in Awake, so the UIManager instance must already be available.
        MonoSingleton<UIManager>.Instance.AddForm(this);
    }

    protected virtual void Start()
    {
        // Forms set hidden in the inspector are hidden without animation when they start.
        if (!_isVisible)
            SetVisibility(false, true);
    }

    protected virtual void OnDestroy()
    {
        // Unassign onComplete event handler
        for (var i = 0; i < _showModifiers.Length; i++)
        {
            var modifier = _showModifiers[i];
            if (modifier.modifier != null)
                modifier.modifier.onComplete = null;
        }
        for (var i = 0; i < _hideModifiers.Length; i++)
        {
            var modifier = _hideModifiers[i];
            if (modifier.modifier != null)
                modifier.modifier.onComplete = null;
        }
    }

    /// <summary>
    /// The base implementation only records the flag.
    /// </summary>
    public virtual void SetInputEnabled(bool enabled, bool disableButtonFade = false)
    {
        _isInputEnabled = enabled;
    }

    protected virtual void Show(bool immediately)
    {
        if (_showModifiers.Length == 0)
        {
            SetInputEnabled(true);
            gameObject.SetActive(true);
        }
        else
        {
            if (immediately)
            {
                // Immediate show runs every modifier with isImmediate true, without counting or
                // callbacks, and then enables input directly.
                for (var i = 0; i < _showModifiers.Length; i++)
                    _showModifiers[i].Go(true);

                SetInputEnabled(true);
                gameObject.SetActive(true);
            }
            else
            {
                // The object is activated before the modifiers start, and input is enabled only
                // when the last counted modifier completes.
                gameObject.SetActive(true);

                // Resetting the counter discards any count left by an interrupted transition. Only
                // modifiers whose own GameObject is active are started and counted.
                modifiersAnimating = 0;
                for (var i = 0; i < _showModifiers.Length; i++)
                {
                    var modifier = _showModifiers[i];
                    if (modifier.modifier.gameObject.activeSelf)
                    {
                        modifiersAnimating++;
                        modifier.modifier.onComplete = OnModifierComplete;
                        modifier.Go(false);
                    }
                }
                if (audioOpen != EAudioClip.None
                    && MonoSingleton<UIAudioController>.Instance != null)
                {
                    MonoSingleton<UIAudioController>.Instance.PlaySfx(audioOpen);
                }
            }
        }
    }

    protected virtual void Hide(bool immediately)
    {
        // Input is cut before any transition so the form cannot be used while it leaves.
        SetInputEnabled(false);

        if (_hideModifiers.Length == 0)
            gameObject.SetActive(false);
        else
        {
            if (immediately)
            {
                for (var i = 0; i < _hideModifiers.Length; i++)
                    _hideModifiers[i].Go(true);

                gameObject.SetActive(false);
            }
            else
            {
                modifiersAnimating = 0;
                for (var i = 0; i < _hideModifiers.Length; i++)
                {
                    var modifier = _hideModifiers[i];
                    if (modifier.modifier.gameObject.activeSelf)
                    {
                        modifiersAnimating++;
                        modifier.modifier.onComplete = OnModifierComplete;
                        modifier.Go(false);
                    }
                }

                if (audioClose != EAudioClip.None
                    && MonoSingleton<UIAudioController>.Instance != null)
                {
                    MonoSingleton<UIAudioController>.Instance.PlaySfx(audioClose);
                }
            }
        }
    }

    public bool IsAnimating()
    {
        // True while any show or hide modifier reports animating, regardless of which transition
        // started it.
        for (var i = 0; i < _showModifiers.Length; i++)
        {
            if (_showModifiers[i].modifier.IsAnimating == true) return true;
        }
        for (var i = 0; i < _hideModifiers.Length; i++)
        {
            if (_hideModifiers[i].modifier.IsAnimating == true) return true;
        }

        return false;
    }

    public virtual void Close()
    {
        SetVisibility(false);
    }

    public virtual void SetVisibility(bool visible, bool immediately = false)
    {
        _isVisible = visible;
        if (visible)
            Show(immediately);
        else
            Hide(immediately);
    }

    private void OnModifierComplete(UIModifier modifier)
    {
        // Each callback is removed as it fires, so a modifier reused by another transition does
        // not count down this form twice.
        modifiersAnimating--;
        modifier.onComplete = null;
        if (modifiersAnimating == 0)
            OnAnimationCompleted(_isVisible);
    }

    protected virtual void OnAnimationCompleted(bool visible)
    {
        // Subclass hook: the base enables input after a show and deactivates the GameObject after
        // a hide.
        if (visible)
            SetInputEnabled(true);
        else
            gameObject.SetActive(false);
    }
}
