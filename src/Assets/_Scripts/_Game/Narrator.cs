/*
 * Shows narration text in a Text label while running a set of UIModifier animations forward on
 * Show and in reverse on Hide. Before display, colour keys in the text are replaced by hex colour
 * codes. Awake subscribes to every modifier's completion event. onCompleted then reports whether
 * the finished run was a hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Narrator : MonoBehaviour
{
    [SerializeField]
    [Header("Text")]
    private Text label;

    [SerializeField]
    [Header("Audio")]
    private AudioController audioController;

    public Action<bool> onCompleted;

    private bool isReverse;

    [Header("Modifiers")]
    [SerializeField]
    private UIModifier[] modifiers = new UIModifier[0];

    [Header("Text colors")]
    [SerializeField]
    private TextColor[] colors = new TextColor[0];



    [Serializable]
    private class TextColor
    {
        public string key = string.Empty;

        public Color color;
    }




    protected virtual void Awake()
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            // Subscribing here means modifiers added to the array after Awake never report
            // completion.
            modifiers[i].onComplete += OnModifierCompleted;
        }
    }

    public void SetText(string text)
    {
        label.text = GetText(text);
    }

    public virtual void Show(string text)
    {
        isReverse = false;

        for (int i = 0; i < modifiers.Length; i++)
        {
            // Both Show and Hide drive the same modifiers; isReverse records which direction is
            // running for the completion callback.
            modifiers[i].Go(false, false);
        }

        label.text = GetText(text);

        audioController.Play();
    }

    public virtual void Hide()
    {
        isReverse = true;

        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Go(0.0f, true, false);
        }
    }

    public virtual bool IsPlaying()
    {
        return IsModifiersAnimating(modifiers);
    }

    private string GetText(string text)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            var color = colors[i];

            // Only the first colour in array order whose key appears is applied, and every
            // occurrence of that key is replaced. Other keys stay as written.
            if (text.Contains(color.key))
            {
                return text.Replace(color.key, "#" + ColorUtility.RGBAToHex(color.color));
            }
        }

        return text;
    }

    private static bool IsModifiersAnimating(UIModifier[] modifiers)
    {
        for (int i = 0; i < modifiers.Length; i++)
        {
            if (modifiers[i].IsAnimating) return true;
        }

        return false;
    }

    //Only call onCompleted when the last modifier is done to avoid firing it up multiple times
    private void OnModifierCompleted(UIModifier modifier)
    {
        if (!IsModifiersAnimating(modifiers) && onCompleted != null)
        {
            onCompleted(isReverse);
        }
    }
}
