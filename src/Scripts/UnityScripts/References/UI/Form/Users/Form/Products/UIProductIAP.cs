/*
 * Shows one in-app purchase product in the store UI and runs its purchase through IAPManager.
 * Awake hides the tile and subscribes to the manager's product-list and purchase events. It fills
 * the tile at once if products are already fetched. SetProduct then looks for the configured id in
 * the fetched list and in the configured content, and shows the tile only when both exist. A click
 * asks the manager to buy; OnPurchaseProduct keeps only results for this id, then records the
 * purchase in Prefs and logs it, or shows an error message on failure.
 */
using System;
using UnityEngine;

public class UIProductIAP : UIProduct
{
    [SerializeField]
    [Header("Product Id")]
    private string _productId;

    [Header("Title")]
    [SerializeField]
    protected UnityEngine.UI.Text titleText;
    [PALocalization]
    [SerializeField]
    protected string titleKey = string.Empty;
    [SerializeField]
    private UnityEngine.UI.Text priceText;

    [Header("Settings")]
    [SerializeField]
    private bool onlyBuyableOnce;

    [Header("Value objects")]
    [SerializeField]
    private GameObject bestValueObject;
    [SerializeField]
    private GameObject bestSellerObject;

    [Header("Message keys")]
    [SerializeField]
    [PALocalization]
    private string errorMessageKey = string.Empty;

    
    /// <summary>
    /// Stays false until SetProduct finds both a store listing and configured content;
    /// SetVisibility re-checks the once-only purchase state only after that.
    /// </summary>
    private bool isAvailable;

    
    
    public bool IsAvailable()
    {
        if (onlyBuyableOnce && Prefs.GetHasBoughtProduct(_productId))
            return true;

        return gameObject.activeSelf;
    }


    protected override void Awake()
    {
        base.Awake();

        // A once-only product that is already bought is hidden and never subscribes, so it does
        // not react to later fetches.
        if (onlyBuyableOnce && Prefs.GetHasBoughtProduct(_productId))
        {
            gameObject.SetActive(false);
            return;
        }

        // isAvailable is still false here, so the tile starts hidden until SetProduct succeeds.
        gameObject.SetActive(isAvailable);

        Subscribe();

        // Covers products fetched before this tile woke; otherwise OnFetchProductList fills the
        // tile when the fetch ends.
        if (IAPManager.Instance.HasProducts)
            SetProduct();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Unsubscribe();
    }

    protected override void Subscribe()
    {
        base.Subscribe();

        if (IAPManager.Instance != null)
        {
            IAPManager.Instance.onFetchProductList += OnFetchProductList;
            IAPManager.Instance.onPurchaseProduct += OnPurchaseProduct;
        }
    }
    protected override void Unsubscribe()
    {
        base.Unsubscribe();

        if (IAPManager.Instance != null)
        {
            IAPManager.Instance.onFetchProductList -= OnFetchProductList;
            IAPManager.Instance.onPurchaseProduct -= OnPurchaseProduct;
        }
    }

    private void OnFetchProductList(bool success)
    {
        // A failed fetch leaves the tile as it is.
        if (!success)
            return;

        SetProduct();
    }

    protected override void SetProduct()
    {
        base.SetProduct();

        InAppProduct[] list = IAPManager.Instance.Products;

        InAppProduct product = new InAppProduct();
        bool found = false;

        // Both conditions must hold: an id found in the store but missing from the configuration
        // keeps the search going, and the tile ends up hidden.
        for (int i = 0; i < list.Length; i++)
        {
            product = list[i];

            if (product.ProductId == _productId)
            {
                if (DataStorage.Configuration.TryGetProductAmount(_productId, out var content))
                {
                    _content = content;
                    found = true;
                    break;
                }
            }
        }

        if (!found)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        OnLanguageUpdate();

        // For example, a price of 0.99 with code "usd" is shown as "0.99 USD".
        string currencyCode = product.CurrencyCode.ToUpper();
        priceText.text = $"{product.Price} {currencyCode}";

        if (bestSellerObject != null)
            bestSellerObject.SetActive(_content.tag == Data.ProductContent.ESpecialType.Seller);

        if (bestValueObject != null)
            bestValueObject.SetActive(_content.tag == Data.ProductContent.ESpecialType.Value);

        isAvailable = true;
        // Listeners are told on each successful fill, including repeats after a later fetch.
        onAvailabilityChanged?.Invoke(isAvailable, this);
    }

    protected override void SetHasBoughtProduct()
    {
        base.SetHasBoughtProduct();

        Prefs.SetHasBoughtProduct(_productId, true);
    }

    protected override void OnClicked()
    {
        base.OnClicked();

        IAPManager.Instance.BuyProduct(_productId);
    }

    protected void OnPurchaseProduct(bool success, string productId)
    {
        // IAPManager sends every purchase result to all tiles, so each tile ignores results for
        // other ids.
        if (productId != _productId)
            return;

        base.OnPurchaseProduct(success);

        if (success)
        {
            SetHasBoughtProduct();
            Analytics.LogIapPurchase(productId);
        }
        else
        {
            UIFormPleaseWait ui = UIManager.Instance.GetForm<UIFormPleaseWait>();
            ui.ShowKey(errorMessageKey);
        }
    }

    protected override void OnLanguageUpdate()
    {
        base.OnLanguageUpdate();

        if (_content == null)
            return;

        if (titleText != null)
        {
            if (!Localization.TryGet(titleKey, out string title))
                title = titleKey;

            titleText.text = title;
        }
    }

    public override void SetVisibility(bool visible)
    {
        base.SetVisibility(visible);

        if (isAvailable && onlyBuyableOnce)
        { 
            bool bought = Prefs.GetHasBoughtProduct(_productId);
            gameObject.SetActive(!bought);
        }
    }
}
