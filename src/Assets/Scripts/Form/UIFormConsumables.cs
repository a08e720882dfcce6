/*
 * Runs the consumable shop. Each lockable consumable button reports its clicks here. A click
 * either buys the item with the player's currencies or, when the player cannot afford it, opens
 * the in-app purchase shop. The content width is taken from a table according to how many item
 * buttons are active. Showing the form pauses the level and brings up the base form with only its
 * IAP button enabled; hiding it while paused, with no confirmation form open, starts the countdown
 * form, which returns the level to playing.
 */
#region Using Directives

using UnityEngine;

#endregion

/// <summary>
/// The class handling the UI form for consumables.
/// </summary>
public class UIFormConsumables : UIForm
{
    #region Editor Properties

    [Header("Buttons")]
    [SerializeField]
    private UIButton backButton;

    [Header("Content")]
    [SerializeField]
    private RectTransform contentTransform;

    [Header("Consumables")]
    [SerializeField]
    private UILockableConsumable[] items = new UILockableConsumable[] { };

    [Header("Sizes")]
    [SerializeField]
    private float[] contentSizes = new float[] { };

    #endregion
    #region Monobehaviour Functions

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        int activeCount = 0;

        for (int i = 0; i < items.Length; ++i)
        {
            UILockableConsumable item = items[i];
            
            item.onClicked += OnButtonClicked;

            if (item.gameObject.activeSelf)
            {
                ++activeCount;
            }
        }

        // Clamping maps counts outside the table to its ends: with five sizes, 3 active items use
        // index 2, 0 items use index 0 and 7 items use index 4.
        float size = contentSizes[Mathf.Clamp(activeCount - 1, 0, contentSizes.Length - 1)];
        
        contentTransform.sizeDelta = new Vector2(size, 
                                                 contentTransform.sizeDelta.y);

        backButton.onClicked += OnBackButtonClicked;
    }

    #endregion
    #region Private Functions
    
    /// <summary>
    /// Linear search returning the first button with the given consumable id, or null when none
    /// matches.
    /// </summary>
    private UILockableConsumable GetButton(int consumableId)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            UILockableConsumable item = items[i];

            if (item.ConsumableId == consumableId)
            {
                return item;
            }
        }

        return null;
    }
    
    private void OnButtonClicked(UILockableConsumable button, 
                                 int consumableId)
    {
        Data.Consumable consumable = DataStorage.Consumables.Get(consumableId);

        // Clicks on locked consumables are ignored.
        if (!consumable.IsUnlocked())
        {
            return;
        }

        // Affordability is checked against both soft and hard currency balances at once.
        bool success = consumable.Price.IsAffordable(Prefs.GetSoftCurrency(),
                                                     Prefs.GetHardCurrency());

        if (success)
        {
            // OnBuyProduct takes a result flag and the consumable as a plain object; from here it
            // is only called with true.
            OnBuyProduct(success, consumable);
        }
        else
        {
            UIFormShopIAP form = UIManager.Instance.GetForm<UIFormShopIAP>();
                
            form.SetVisibility(true);
        }
    }

    private void OnBuyProduct(bool success, 
                              object paramObj)
    {
        if (success)
        {
            Data.Consumable consumable = paramObj as Data.Consumable;
            // A missing button only skips the effect; the purchase itself still goes through.
            UILockableConsumable button = GetButton(consumable.Id);

            if (button != null)
            {
                button.PlayEffects();
            }
                
            // Grants one item and deducts both the soft and the hard part of the price before
            // logging the purchase.
            consumable.AddItems(1);
            Prefs.RemoveSoftCurrency(consumable.Price.Soft);
            Prefs.RemoveHardCurrency(consumable.Price.Hard);
            
            Analytics.LogConsumablePurchase(consumable.Id, consumable.AnalyticsName);
        }
    }

    private void OnBackButtonClicked(object[] objs)
    {
        Close();
    }

    #endregion
    #region Public Visibility Functions

    /// <summary>
    /// Sets the visibility.
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    public override void SetVisibility(bool visible, 
                                       bool immediately = false)
    {
        base.SetVisibility(visible, immediately);

        UIFormBase formBase = UIManager.Instance.GetForm<UIFormBase>();
        LevelController levelCntrl = LevelController.Instance;

        if (visible)
        {
            levelCntrl.SetPlayState(EPlayState.Paused);
            
            formBase.EnableIAPButton(true);
            formBase.EnableEnergyButton(false);

            if (!formBase.IsVisible)
            {
                formBase.Show(0.0f, true);
            }
        }
        else if (levelCntrl.PlayState == EPlayState.Paused)
        {
            UIFormConfirmation formConfirmation = UIManager.Instance.GetForm<UIFormConfirmation>();

            if (!formConfirmation.IsVisible)
            {
                UIFormCountdown countdown = UIManager.Instance.GetForm<UIFormCountdown>();
                
                countdown.SetVisibility(true);

                formBase.Hide(0, true);
            }
        }
    }
    
    #endregion
}
