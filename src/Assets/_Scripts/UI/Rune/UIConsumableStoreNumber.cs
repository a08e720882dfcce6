/*
 * Label that shows "prefix amount postfix" and plays a set of UI modifiers. The label is built
 * once in Awake, using the localized postfix if the key is found and the key itself otherwise. The
 * object turns itself off when the modifier with the largest duration plus remaining delay
 * completes, and disabling it resets every modifier.
 */
using UnityEngine;

public class UIConsumableStoreNumber : MonoBehaviour
{
    [Header("Text effects")]
    [SerializeField]
    private UnityEngine.UI.Text text;
		
	[SerializeField]
	private string prefix;

    [SerializeField]
    [PALocalization]
    private string postfixKey;

    [SerializeField]
    private int amount = 1;

    [SerializeField]
    private UIModifier[] modifiers = new UIModifier[0];
    /// <summary>
    /// Index of the modifier with the largest Duration + DelayLeft. Ties keep the earlier one, and
    /// it stays 0 when every sum is zero. Play and Hide index into modifiers, so the array must not
    /// be empty.
    /// </summary>
    private int longestModifierIndex;

    private void Awake()
    {
        float largestDurationSum = 0f;
        for (int i = 0; i < modifiers.Length; i++)
        {
           float durationSum = modifiers[i].Duration + modifiers[i].DelayLeft;
            if (durationSum > largestDurationSum)
            {
                longestModifierIndex = i;
                largestDurationSum = durationSum;
            }
        }

        string postfix = string.Empty;
        if (!Localization.TryGet(postfixKey, out postfix))
            postfix = postfixKey;

        // Example: prefix "+", amount 5 and postfix "coins" give "+5 coins".
        text.text = string.Format("{0}{1} {2}", prefix, amount.ToString(), postfix);
    }

    private void OnDisable()
    {
        Hide();
    }

    public void Play()
    {
        gameObject.SetActive(true);

        for (int i = 0; i < modifiers.Length; i++)
        {
            var mod = modifiers[i];
            mod.Reset();
            mod.Go();
        }

        // The handler is added on each Play and removes itself when the modifier completes.
        modifiers[longestModifierIndex].onComplete += OnComplete;
    }

    private void OnComplete(UIModifier mod)
    {
        mod.onComplete -= OnComplete;

        gameObject.SetActive(false);
    }

    public void Hide()
    {
        for (int i = 0; i < modifiers.Length; i++)
            modifiers[i].Reset();

        // Assigning null drops every handler on that modifier, not only OnComplete.
        modifiers[longestModifierIndex].onComplete = null;

        gameObject.SetActive(false);
    }
}
