/*
 * Starter-pack IAP tile that, besides the coin title, writes each consumable's amount and
 * localized name into its own text slot.
 */
using System;
using UnityEngine;

public class UIProductIAPStarter : UIProductIAPCoins
{
    [Header("Consumable")]
    [SerializeField]
    private UnityEngine.UI.Text[] consumableTexts;

    protected override void OnLanguageUpdate()
    {
        base.OnLanguageUpdate();

        if (_content == null)
            return;

        Data.ConsumableContent[] consumableIds = _content.consumables;
        // consumableTexts is indexed in step with _content.consumables, so it needs at least as
        // many entries; the uppercased consumable name serves as both the localization key and the
        // fallback text.
        for (int i = 0; i < consumableIds.Length; ++i)
        {
            Data.ConsumableContent item = consumableIds[i];
            if (!Localization.TryGet(DataStorage.Consumables.Get(item.consumableId).Name.ToUpper(), out string title))
                title = DataStorage.Consumables.Get(item.consumableId).Name.ToUpper();

            if (linebreakInText)
                consumableTexts[i].text = $"{_content.consumables[i].consumableAmount}\n{title}";
            else
                consumableTexts[i].text = $"{_content.consumables[i].consumableAmount} {title}";
        }
    }
}
