/*
 * A count of running modifiers lets the last one to finish hide the root. Play resets and restarts
 * every modifier with this component's completion callback. Hide and Reset both detach those
 * callbacks, so a modifier finishing later no longer changes the count. Only Reset also rewinds
 * the modifiers.
 */
using UnityEngine;

/// <summary>
/// Glow effect behind a rune: Play shows it through its modifiers; a single play hides again when they finish,
/// a looping play stays until Hide.
/// </summary>
public class UIRuneBase : MonoBehaviour
{
    #region Fields
    [Header("Root")]
    [SerializeField]
    private GameObject _root;

    [Header("Modifiers")]
    [SerializeField]
    private UIModifier[] _modifiers = new UIModifier[0];

    private bool _isLooping;
    private int _running;
    #endregion

    #region Properties
    public bool IsVisible { get; private set; }
    #endregion

    #region Public
    public void Play(bool isLooping = false)
    {
        _isLooping = isLooping;
        IsVisible = true;
        _root.SetActive(true);

        // Every modifier counts as running. With none configured, a single play hides at once,
        // while a looping play stays visible.
        _running = 0;
        for (int i = 0; i < _modifiers.Length; i++)
        {
            UIModifier modifier = _modifiers[i];
            modifier.onComplete = OnModifierComplete;
            modifier.Reset(false);
            modifier.Go(false, false);
            _running++;
        }

        if (_running == 0 && !_isLooping)
            Hide();
    }

    public void Hide()
    {
        IsVisible = false;
        for (int i = 0; i < _modifiers.Length; i++)
            _modifiers[i].onComplete = null;
        _running = 0;
        _root.SetActive(false);
    }

    public void Reset()
    {
        for (int i = 0; i < _modifiers.Length; i++)
        {
            _modifiers[i].onComplete = null;
            _modifiers[i].Reset(false);
        }
        _running = 0;
        IsVisible = false;
        _root.SetActive(false);
    }
    #endregion

    #region Private
    private void OnModifierComplete(UIModifier modifier)
    {
        _running--;
        // The <= test still hides if extra completions push the count below zero.
        if (_running <= 0 && !_isLooping)
            Hide();
    }
    #endregion
}
