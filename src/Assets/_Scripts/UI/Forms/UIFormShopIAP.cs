/*
 * In-app purchase shop that shows an "unavailable" or fetching message while store products load,
 * and closes after a successful purchase. Once every product is available, or when the form opens
 * or finishes its show animation, the horizontal list is scrolled to a fixed position. That
 * position depends on whether the focus product is active.
 */
using UnityEngine;

public class UIFormShopIAP : UIFormShop
{
    [Header("Highlighting product")]
    [SerializeField]
    private UIHorizontalScrollRect scrollRect;
    [SerializeField]
    private UIProduct productToFocus;
    [SerializeField]
    private float starterNormalizedPosition = 0.5f;

    /// <summary>
    /// Stops any scroll motion, then sets both the current position and the scroll target to the
    /// same value. That value is starterNormalizedPosition when the focus product is active, and
    /// 0.5 otherwise.
    /// </summary>
    private void HighlightProduct()
    {
        scrollRect.StopMovement();
        if (productToFocus.gameObject.activeSelf)
        {
            scrollRect.horizontalNormalizedPosition = starterNormalizedPosition;
            scrollRect.SetTarget(starterNormalizedPosition);
        }
        else
        {
            scrollRect.horizontalNormalizedPosition = 0.5f;
            scrollRect.SetTarget(0.5f);
        }
    }

    protected override void OnProductAvailabilityChanged(bool availability, UIProduct product)
    {
        base.OnProductAvailabilityChanged(availability, product);

        // Check other products as well.
        bool areAllAvailable = true;
        // Every entry is cast to UIProductIAP, so this form's array must hold only non-null
        // entries of that type. One unavailable product is enough to keep the message showing.
        for (int i = 0; i < products.Length; i++)
        {
            var uiProductIAP = (UIProductIAP)products[i];
            if (!uiProductIAP.IsAvailable())
            {
                areAllAvailable = false;
                break;
            }
        }

        if (areAllAvailable)
        {
            HideMessage();
            HighlightProduct();
        }
    }

    protected override void OnTransactionCompleted(bool success, UIProduct product)
    {
        base.OnTransactionCompleted(success, product);

        if (success)
            SetVisibility(false);
    }

    public override void SetVisibility(bool visible, bool immediately = false)
    {
        base.SetVisibility(visible, immediately);

        if (!visible)
            return;

        // Offline with nothing loaded shows the unavailable text; in every other case the overlay
        // is hidden.
        if ((Application.internetReachability == NetworkReachability.NotReachable)
            && !MonoSingleton<IAPManager>.Instance.HasProducts)
        {
            
            SetProductsUnavailableMessage();
        }
        else
        {
            HideMessage();
        }

        // When nothing is loaded, a fetch is requested. The fetching message replaces the hidden
        // overlay only when online, so offline the unavailable text stays.
        if (!MonoSingleton<IAPManager>.Instance.HasProducts)
        {
            var ids = DataStorage.Configuration.GetProductIds();
            MonoSingleton<IAPManager>.Instance.FetchProducts(ids);
            if (Application.internetReachability != NetworkReachability.NotReachable)
                SetFetchingMessage();
        }

        HighlightProduct();
    }

    /// <summary>
    /// The highlight is applied again after the show animation ends, not only when the form opens.
    /// </summary>
    protected override void OnAnimationCompleted(bool visible)
    {
        base.OnAnimationCompleted(visible);

        if (visible)
            HighlightProduct();
    }
}
