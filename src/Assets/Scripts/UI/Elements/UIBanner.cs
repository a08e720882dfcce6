/*
 * Shows a banner: sets the label to upper-case text, activates only the decoration at
 * decorationIndex and replays every modifier from the start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBanner : MonoBehaviour
{
    public enum EBackground : byte { Success, Failure }
    [Header("Text")]
    [SerializeField]
    private Text label;

    [Header("Decorations")]
    [SerializeField]
    private GameObject[] decorations = new GameObject[0];

    [Header("Modifiers")]
    [SerializeField]
    private UIModifier[] modifiers = new UIModifier[0];

    public void Set(string text, int decorationIndex)
    {
        this.label.text = text.ToUpper();

        // Set decorations
        for(int i = 0; i < decorations.Length; i++)
            decorations[i].SetActive(i == decorationIndex);

        // Play modifier
        for(int i = 0; i < modifiers.Length; i++)
        {
            // Go(false, false) continues from the current time, so Reset rewinds it first and the
            // animation plays from its beginning.
            modifiers[i].Reset();
            modifiers[i].Go(false, false);
        }
    }
}
