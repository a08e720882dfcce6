/*
 * A priced energy item that also shows an amount, and that replaces both prices with a free label
 * when neither price costs anything.
 */
using UnityEngine.UI;
using UnityEngine;

public class UILockableEnergy : UILockablePricedContent
{
    [SerializeField]
    [Header("Value")]
    private Text textValue;

    [SerializeField]
    [Header("Free")]
    private Text textFree;

    public override void Set(int id, string name, int softPrice, int hardPrice, bool isUnlocked)
    {
        base.Set(id, name, softPrice, hardPrice, isUnlocked);

        // E.g. soft 0 and hard 0 show the free label, while any nonzero price hides it.
        if (softPrice == 0 && hardPrice == 0)
        {
            textPriceSoft.gameObject.SetActive(false);
            textPriceHard.gameObject.SetActive(false);
            textFree.gameObject.SetActive(true);
        }
        else
        {
            textFree.gameObject.SetActive(false);
        }
    }

    public void SetValue(int value)
    {
        // Zero or negative values hide the amount text.
        textValue.gameObject.SetActive(value > 0);
        textValue.text = value.ToString("#,##0");
    }
}
