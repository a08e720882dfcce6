/*
 * Drives a shop-style button for one consumable. Set fills in its id, prices, icon and texts.
 * SetBoughtState swaps the button's color block between a normal palette and a bought palette.
 * Clicks from the base button's onClicked are forwarded to onConsumableClicked with this instance
 * as the argument. Interactable state and visibility are separate toggles, one on the Selectable
 * and one on the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIButtonConsumable : UIButton
{
    [Header("References")]
    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private Text softCurrencyText;
    [SerializeField] private Text hardCurrencyText;
    [SerializeField] private Image icon;

    [Header("Colors")]
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color highlightedColor = Color.white;
    [SerializeField] private Color pressedColor = Color.white;
    [SerializeField] private Color disabledColor = Color.white;
    [Header("Bought Colors")]
    [SerializeField] private Color boughtNormalColor = Color.white;
    [SerializeField] private Color boughtHighlightedColor = Color.white;
    [SerializeField] private Color boughtPressedColor = Color.white;
    [SerializeField] private Color boughtDisabledColor = Color.white;

    /// <summary>
    /// Receives this button on each click, so a listener shared by several consumable buttons can
    /// tell them apart by the sender's Id and prices.
    /// </summary>
    public Action<UIButtonConsumable> onConsumableClicked;

    public int Id { get; private set; }
    public int PriceSoft { get; private set; }
    public int PriceHard { get; private set; }
    public bool Bought { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // Hooks the base click event so every click reaches OnButtonClicked and from there
        // onConsumableClicked.
        onClicked += OnButtonClicked;
    }

    public void Set(Data.Consumable consumable, Sprite icon)
    {

    }

    public void Set(int consumableId, Sprite icon, string title, string description, int priceSoft, int priceHard)
    {
        Id = consumableId;
        PriceSoft = priceSoft;
        PriceHard = priceHard;

        this.icon.sprite = icon;
        this.title.text = title;
        this.description.text = description;

        // A price label shows only for a non-zero price; the "#,##0" format adds group separators,
        // e.g. 12500 reads 12,500 under an English culture.
        softCurrencyText.gameObject.SetActive(PriceSoft != 0);
        softCurrencyText.text = PriceSoft.ToString("#,##0");
        hardCurrencyText.gameObject.SetActive(PriceHard != 0);
        hardCurrencyText.text = PriceHard.ToString("#,##0");

        // When both prices are zero, the soft label is forced on anyway, so the row still shows a
        // price, reading 0.
        if (!softCurrencyText.gameObject.activeSelf &&
            !hardCurrencyText.gameObject.activeSelf)
        {
            softCurrencyText.gameObject.SetActive(true);
        }
    }

    public void SetBoughtState(bool bought)
    {
        Bought = bought;

        // A fresh ColorBlock keeps only the multiplier and fade duration from the current one; the
        // four state colors come from the chosen palette.
        var colors = new ColorBlock();
        colors.colorMultiplier = button.colors.colorMultiplier;
        colors.fadeDuration = button.colors.fadeDuration;

        if (bought)
        {
            colors.normalColor = boughtNormalColor;
            colors.highlightedColor = boughtHighlightedColor;
            colors.pressedColor = boughtPressedColor;
            colors.disabledColor = boughtDisabledColor;
        }
        else
        {
            colors.normalColor = normalColor;
            colors.highlightedColor = highlightedColor;
            colors.pressedColor = pressedColor;
            colors.disabledColor = disabledColor;
        }

        button.colors = colors;
    }

    public void SetEnabledState(bool enabled)
    {
        button.interactable = enabled;
    }

    public void SetVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }

    private void OnButtonClicked(object[] objs)
    {
        if (onConsumableClicked != null) onConsumableClicked(this);
    }
}
