using UnityEngine;

/// <summary>
/// Base for platform in-app purchase behaviours. Subclasses implement Init, FetchProductList and
/// BuyProduct and keep the state flags current.
/// </summary>
public abstract class AbstractIAPType : MonoBehaviour  {

    /// <summary>
    /// All three flags start false and can change only through the protected setters below.
    /// </summary>
    private bool _isInit;
    private bool _hasProducts;
    private bool _isFetchingProducts;

    /// <summary>
    /// Raised when the init callback result was received
    /// </summary>
    /// <param name="message">{string true/false} {string message}</param>
    public System.Action<bool, string> onInit;

    /// <summary>
    /// Raised when the request of a list of products has returned
    /// </summary>
    /// <param name="message">{bool success} {InAppProduct[] productList} {string message}</param>
    public System.Action<bool, InAppProduct[], string> onProductList;

    /// <summary>
    /// Raised when the purchase callback result was received
    /// </summary>
    /// <param name="message">{bool true/false} {string productId} {string message}</param>
    public System.Action<bool, string, string> onProductPurchase;

    /// <summary>
    /// Initializes the IAP peer with the relevant handling platform
    /// </summary>
    /// <param name="key">Key.</param>
    public abstract void Init(string key);

    /// <summary>
    /// Fetches product meta data from the iAP platform
    /// </summary>
    /// <param name="productIds">Product identifiers.</param>
    public abstract void FetchProductList(params string[] productIds);

    /// <summary>
    /// Send request to buy a specific product
    /// </summary>
    /// <param name="productId">Product identifier</param>
    public abstract void BuyProduct(string productId);

    /// <summary>
    /// Returns true if the IAP has been initialized
    /// </summary>
    public bool IsInit {
        get { return _isInit; }
        // Public read, protected write: outside code can observe these flags but cannot change
        // them.
        protected set { _isInit = value; }
    }

    /// <summary>
    /// Returns true if the IAP has successfully fetched a list of products
    /// </summary>
    public bool HasProducts {
        get { return _hasProducts; }
        protected set { _hasProducts = value; }
    }

    /// <summary>
    /// Returns true if the IAP is currently fetching a list of products
    /// Observe this property to update your store GUI
    /// </summary>
    public bool IsFetchingProducts {
        get { return _isFetchingProducts; }
        protected set { _isFetchingProducts = value; }
    }


}
