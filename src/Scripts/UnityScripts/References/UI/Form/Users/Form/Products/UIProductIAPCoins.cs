/*
 * IAP tile whose title shows the soft-currency amount before the localized title: an amount of 500
 * and a title of "COINS" give "500\nCOINS" with linebreakInText, otherwise "500 COINS".
 */
using UnityEngine;

public class UIProductIAPCoins : UIProductIAP
{
    [SerializeField]
    [Header("Formatting")]
    protected bool linebreakInText = true;

    protected override void OnLanguageUpdate()
    {
        base.OnLanguageUpdate();

        if (_content == null)
            return;

        if (!Localization.TryGet(titleKey, out string title))
            title = titleKey;

        if (linebreakInText)
            titleText.text = $"{_content.currencySoftAmount}\n{title}";
        else
            titleText.text = $"{_content.currencySoftAmount} {title}";
    }
}
