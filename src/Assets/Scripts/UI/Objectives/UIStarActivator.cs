/*
 * Groups a star's UIModifiers so that they play, pause and reset together. GetModifier returns the
 * first of them, which the notification panel uses to start its particles.
 */
using UnityEngine;

public class UIStarActivator : MonoBehaviour 
{
    [SerializeField, Header("Modifiers")]
    private UIModifier[]    modifiers;

    #region Public Functions

    public void Show()
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Go(false, false);
        }
    }

    public void SetPauseState(bool isPaused)
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].SetPauseState(isPaused);
        }
    }

    public UIModifier GetModifier()
    {
        // The modifiers array needs at least one element.
        return modifiers[0];
    }

    public void Reset()
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Reset(false);
        }
    }

    #endregion
}
