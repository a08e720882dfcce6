/*
 * A shop form that hooks each product entry's click, transaction-completed and availability events
 * up to handlers, and uses a "please wait" overlay with a localized message to block the form
 * while a purchase runs. A click shows the fetching message and disables input. The end of the
 * transaction hides the overlay and enables input again, whatever the outcome. Handlers are
 * attached in Awake and removed in OnDestroy, so products added to the array later need another
 * SubscribeToProducts call. Showing or hiding the form passes the same visibility to every
 * non-null product, and derived shops override the virtual handlers.
 */
using UnityEngine;

public class UIFormShop : UIForm
{
    [Header("Products")]
    [SerializeField]
    protected UIProduct[] products = new UIProduct[0];

    [Header("Buttons")]
    [SerializeField]
    protected UIButton backButton;

    [Header("UI")]
    [SerializeField]
    protected GameObject pleaseWaitObject;
    [SerializeField]
    protected UILocalizedText pleaseWaitText;
    [SerializeField]
    protected GameObject pleaseWaitBackgroundObj;

    [Header("Fetching messages")]
    [SerializeField]
    [PALocalization]
    protected string fetchingMessageKey;
    [SerializeField]
    [PALocalization]
    protected string productsUnavailableKey;

    protected override void Awake()
    {
        base.Awake();

        // Product subscription.
        SubscribeToProducts();
        backButton.onClicked += OnBackButtonClicked;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UnsubscribeFromProducts();
    }

    /// <summary>
    /// Adds the click, transaction and availability handlers to each non-null product in the array
    /// as it stands at the time of the call.
    /// </summary>
    protected virtual void SubscribeToProducts()
    {
        for (int i = 0; i < products.Length; i++)
        {
            var product = products[i];

            if (product == null)
                continue;

            product.onClicked += OnProductClicked;
            product.onTransactionCompleted += OnTransactionCompleted;
            product.onAvailabilityChanged += OnProductAvailabilityChanged;
        }
    }

    /// <summary>
    /// Removes the same three handlers. Removing a handler that was never added leaves that event
    /// unchanged.
    /// </summary>
    protected virtual void UnsubscribeFromProducts()
    {
        for (int i = 0; i < products.Length; i++)
        {
            var product = products[i];
            product.onClicked -= OnProductClicked;
            product.onTransactionCompleted -= OnTransactionCompleted;
            product.onAvailabilityChanged -= OnProductAvailabilityChanged;
        }
    }

    /// <summary>
    /// Turns on the overlay and its background without setting any text, so the last message set is
    /// shown again.
    /// </summary>
    protected virtual void ShowTransactionInProgess()
    {
        if (pleaseWaitObject != null)
            pleaseWaitObject.SetActive(true);

        if (pleaseWaitBackgroundObj != null)
            pleaseWaitBackgroundObj.SetActive(true);
    }

    protected virtual void SetFetchingMessage()
    {
        if (pleaseWaitBackgroundObj != null)
            pleaseWaitBackgroundObj.SetActive(true);

        if (pleaseWaitObject != null)
            pleaseWaitObject.SetActive(true);

        if (pleaseWaitText != null)
            pleaseWaitText.Set(fetchingMessageKey);
    }

    protected virtual void SetProductsUnavailableMessage()
    {
        if (pleaseWaitBackgroundObj != null)
            pleaseWaitBackgroundObj.SetActive(true);

        if (pleaseWaitObject != null)
            pleaseWaitObject.SetActive(true);

        if (pleaseWaitText != null)
            pleaseWaitText.Set(productsUnavailableKey);
    }

    /// <summary>
    /// Same steps as the fetching and unavailable variants, but the key comes from the caller. It
    /// is not virtual, so subclasses can't change it.
    /// </summary>
    protected void SetMessage(string key)
    {
        if (pleaseWaitBackgroundObj != null)
            pleaseWaitBackgroundObj.SetActive(true);

        if (pleaseWaitObject != null)
            pleaseWaitObject.SetActive(true);

        if (pleaseWaitText != null)
            pleaseWaitText.Set(key);
    }

    /// <summary>
    /// Only the objects are hidden and the text is left as it was, so the next show reuses it
    /// unless a new key is set.
    /// </summary>
    protected virtual void HideMessage()
    {
        if (pleaseWaitBackgroundObj != null)
            pleaseWaitBackgroundObj.SetActive(false);

        if (pleaseWaitObject != null)
            pleaseWaitObject.SetActive(false);
    }

    /// <summary>
    /// Input stays blocked until OnTransactionCompleted, or a subclass override, enables it again.
    /// </summary>
    protected virtual void OnProductClicked()
    {
        SetMessage(fetchingMessageKey);
        SetInputEnabled(false);
    }

    protected virtual void OnTransactionCompleted(bool success, UIProduct product)
    {
        HideMessage();
        SetInputEnabled(true);
    }

    /// <summary>
    /// The base ignores availability changes; this is a hook for subclasses.
    /// </summary>
    protected virtual void OnProductAvailabilityChanged(bool availability, UIProduct product) { }

    /// <summary>
    /// Closes through SetVisibility, so the products are hidden as well.
    /// </summary>
    protected virtual void OnBackButtonClicked(object[] objs)
    {
        SetVisibility(false);
    }

    /// <summary>
    /// The form's own visibility is applied first. Each product then gets the same value, but
    /// without the immediately flag.
    /// </summary>
    public override void SetVisibility(bool visible, bool immediately = false)
    {
        base.SetVisibility(visible, immediately);

        for (int i = 0; i < products.Length; i++)
        {
            if (products[i] != null)
                products[i].SetVisibility(visible);
        }
    }
}
