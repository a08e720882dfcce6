/*
 * Single persistent entry point for in-app purchases. It picks one backend at startup and relays
 * that backend's results to game code. In Awake it uses the Android or iOS backend when the
 * platform matches and a key is set. It falls back to IAPTemporary in the editor, in debug builds
 * when enableTemporary is on, or when no real backend applies. Callers fetch products first,
 * because buying is ignored until the backend reports it has products. The last successful product
 * list is cached in Products.
 */
using UnityEngine;
using System;

public class IAPManager : MonoSingleton<IAPManager>
{
	private AbstractIAPType	current;
	/// <summary>
	/// Receives only the success flag. The products themselves are read from Products.
	/// </summary>
	public Action<bool> onFetchProductList;
	public Action<bool, string> onPurchaseProduct;
	
	[Header("Keys")]
	[SerializeField] private string iosKey = string.Empty;
	[SerializeField] private string androidKey = string.Empty;

	[Header("Temporary")]
	[SerializeField] private bool enableTemporary = true;
	[SerializeField] private float fetchDelay = 2.0f;
	[SerializeField] private float purchaseDelay = 1.0f;
	[SerializeField] private InAppProduct[] temporaryProducts = new InAppProduct[0];

	private InAppProduct[] currentProducts = new InAppProduct[0];
	public bool IsInitiated { 
		get { return current != null ? current.IsInit : false; } 
	}
	public bool HasProducts { 
		get { return current != null ? current.HasProducts : false; } 
	}
	public bool IsFetchingProducts { 
		get { return current != null ? current.IsFetchingProducts : false; } 
	}
	public InAppProduct[] Products { 
		get { return currentProducts; } 
	}

	protected override void Awake()
	{
		base.Awake();
		// A duplicate manager destroys its own GameObject. Its later OnDestroy then finds current
		// null and skips unsubscribing.
		if (!this.Equals(IAPManager.Instance))
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		// Release builds on a device never use the fake backend, whatever the Inspector says.
		if ((!Application.isEditor) && (!Debug.isDebugBuild))
		{
			enableTemporary = false;
		}
		// Each backend is a component on a child named "Current", so it lives and dies with this
		// persistent object.
		GameObject newGameObject = new GameObject("Current");
		newGameObject.transform.parent = transform;
		if (!enableTemporary)
		{
			if ((Application.platform == RuntimePlatform.Android) && (!string.IsNullOrEmpty(androidKey)))
			{
				current = newGameObject.AddComponent<IAPAndroid>();
				current.Init(androidKey);
			}
			else if ((Application.platform == RuntimePlatform.IPhonePlayer) && (!string.IsNullOrEmpty(iosKey)))
			{
				current = newGameObject.AddComponent<IAPiOS>();
				current.Init(iosKey);
			}
		}
		if (current == null)
		{
			IAPTemporary temporary = newGameObject.AddComponent<IAPTemporary>();
			// The temporary backend gets its products and delays from the fields here before Init,
			// so the Inspector values win over IAPTemporary's own defaults.
			temporary.products = temporaryProducts;
			temporary.fetchProductDelay = fetchDelay;
			temporary.purchaseDelay = purchaseDelay;
			current = temporary;
			current.Init(string.Empty);
		}
		current.onProductList   += OnProductList;
		current.onProductPurchase += OnProductPurchase;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (current != null)
		{
			current.onProductList   -= OnProductList;
			current.onProductPurchase -= OnProductPurchase;
		}
		onFetchProductList = null;
		onPurchaseProduct = null;
	}

	public void FetchProducts(params string [] productIds)
	{
		// Fetches only while no products are held yet. Once a fetch has succeeded, later calls do
		// nothing, even with different ids.
		if ((current.IsInit) && (!current.HasProducts))
		{
			current.FetchProductList(productIds);
		}
	}

	public void BuyProduct(string productId)
	{
		// Purchases are ignored until a product list has loaded, and no callback is raised in that
		// case.
		if ((current.IsInit) && (current.HasProducts))
		{
			current.BuyProduct(productId);
		}
	}

	private void OnProductList(bool success, InAppProduct [] products, string error)
	{
		if (success)
		{
			// A failed fetch keeps the earlier products instead of clearing them.
			currentProducts = products;
		}
		if (onFetchProductList != null)
		{
			onFetchProductList(success);
		}
	}

	private void OnProductPurchase(bool success, string productId, string orderId)
	{
		if (onPurchaseProduct != null)
		{
			// The backend's order id is dropped here.
			onPurchaseProduct(success, productId);
		}
	}
}

/// <summary>
/// Product record that is serializable, so the temporary products can be edited in the Inspector.
/// Its values are set only through the constructor or serialization.
/// </summary>
[System.Serializable]
public struct InAppProduct
{
	[Header("Product Id")]
	[SerializeField] private string _productId;
	[Header("Description")]
	[SerializeField] private string _title;
	[SerializeField] private string _description;
	[Header("Price")]
	[SerializeField] private string _price;
	[SerializeField] private string _currencyCode;
		
	public InAppProduct(string productId, string title, string description, string price, string currencyCode) 
	{
		_productId	  = productId;
		_title        = title;
		_description  = description;
		_price        = price;
		_currencyCode = currencyCode;
	}

	public string ProductId {
		get { return _productId; }
	}
	
	public string Title { 
		get { return _title; }
	}
	
	public string Description { 
		get { return _description; }
	}
	
	public string Price { 
		get { return _price; }
	}
	
	public string CurrencyCode {
		get { return _currencyCode; }
	}
	
	public override string ToString() 
	{
		return string.Format("{0} - {1} - {2} - {3} - {4}", 
				_productId, 
				_title, 
				_description, 
				_price, 
				_currencyCode);
	}
}
