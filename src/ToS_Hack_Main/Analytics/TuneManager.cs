/*
 * Wires up the MATBinding SDK for session and purchase measurement. Start picks the ad id and
 * conversion key for Android or iOS and initializes MATBinding with automatic IAP measurement. It
 * then measures a session, subscribes to Google IAB purchase success and to backend login changes,
 * and passes any app launch URL on as a deep link. Resuming from pause measures another session
 * and refreshes the deep link. Purchases are reported with the matching IAPManager product's id,
 * title, price and currency, plus the Google receipt and signature.
 */
using System;
using MATSDK;
using UnityEngine;

public class TuneManager : MonoSingleton<TuneManager>
{
    [Header("Android keys")]
    [SerializeField]
    private string androidAdId = string.Empty;

    [SerializeField]
    private string androidConversionKey = string.Empty;

    [Header("IOS keys")]
    [SerializeField]
    private string iOSAdId = string.Empty;

    [SerializeField]
    private string iOSConversionKey = string.Empty;

    /// <summary>
    /// Both stay empty on platforms other than Android and iOS, and Init is still called with them.
    /// </summary>
    private string currentAdId = string.Empty;
    private string currentConversionKey = string.Empty;

    protected override void Awake()
    {
        base.Awake();
        if (this != TuneManager.Instance)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            currentAdId = androidAdId;
            currentConversionKey = androidConversionKey;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            currentAdId = iOSAdId;
            currentConversionKey = iOSConversionKey;
        }

        MATBinding.Init(currentAdId, currentConversionKey);
        MATBinding.AutomateIapEventMeasurement(true);

        // The subscriptions made here are removed in OnDestroy.
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceded;
        MATBinding.MeasureSession();

        if (MonoSingleton<WebBackendHandler>.Instance != null)
        {
            MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged += OnLoggedInChanged;
        }

        SetDeepLink();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (MonoSingleton<WebBackendHandler>.Instance != null)
        {
            MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged -= OnLoggedInChanged;
        }

        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceded;
    }

    /// <summary>
    /// Looks up the Google product id in IAPManager's product list; purchases of products not
    /// listed there are not reported.
    /// </summary>
    private void OnPurchaseSucceded(GooglePurchase obj)
    {
        InAppProduct[] products = MonoSingleton<IAPManager>.Instance.Products;
        bool productFound = false;
        InAppProduct product = new InAppProduct();
        for (int i = 0; i < products.Length; i++)
        {
            if (obj.productId == products[i].ProductId)
            {
                productFound = true;
                product = products[i];
                break;
            }
        }

        if (!productFound)
        {
            return;
        }

        Debug.Log(product.ToString());
        MATEvent eventMsg = new MATEvent("purchase");
        eventMsg.eventItems = new MATItem[]
        {
            new MATItem(product.ProductId),
            new MATItem(product.Title),
            new MATItem(product.Price),
            new MATItem(product.CurrencyCode)
        };
        // The raw purchase JSON and its signature go with the event as the receipt.
        eventMsg.receipt = obj.originalJson;
        eventMsg.receiptSignature = obj.signature;
        MATBinding.MeasureEvent(eventMsg);
    }

    /// <summary>
    /// Acts only on resume (pause is false), so each return to the app is measured as a session.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            MATBinding.MeasureSession();
            SetDeepLink();
        }
    }

    private void OnLoggedInChanged(bool success)
    {
        if (!success)
        {
            return;
        }

        // A stored id of -1 is skipped; any other value is sent as its decimal string.
        long userId = Prefs.GetFacebookId();
        if (userId != -1L)
        {
            MATBinding.SetFacebookUserId(Convert.ToString(userId));
        }
    }

    private void SetDeepLink()
    {
        string deepLink = Facebook.GetAppLaunchUrl();
        if (!string.IsNullOrEmpty(deepLink))
        {
            MATBinding.SetDeepLink(deepLink);
        }
    }
}
