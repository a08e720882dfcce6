/*
 * Android purchase backend that wraps a Google billing plugin behind AbstractIAPType. Init
 * subscribes to the plugin's billing events, and IsInit changes only when one of them fires.
 * Product fetches and purchases go through the plugin's IAP calls, and their results are converted
 * and passed to the onProductList and onProductPurchase callbacks that IAPManager subscribes to.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPAndroid : AbstractIAPType 
{
	public override void Init(string key)
	{
		// Subscribes before IAP.init so that an event raised during init is not missed.
		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
		IAP.init(key);
	}

	public override void FetchProductList(params string [] productIds)
	{
		// A fetch that is still pending makes later calls return without doing anything, until the
		// plugin's callback clears the flag.
		if (IsFetchingProducts)
		{
			return;
		}
		IsFetchingProducts = true;
		IAP.requestProductData(productIds, productIds, delegate(List<IAPProduct> productList) 
		{
			InAppProduct [] products = new InAppProduct[productList.Count];
			for (int i = 0; i < products.Length; i++)
			{
				IAPProduct iap = productList[i];
				products[i] = new InAppProduct(iap.productId, iap.title, iap.description, iap.price, iap.currencyCode);
			}
			if (onProductList != null)
			{
				// An empty product list counts as failure and is reported with the
				// IAP_PRODUCTLIST_EMPTY key instead of a message.
				bool didSucceed = products.Length > 0;
				HasProducts = productList.Count > 0;
				string error = didSucceed ? "Success!" : "IAP_PRODUCTLIST_EMPTY";
				onProductList(didSucceed, products, error);
			}
			IsFetchingProducts = false;
		});

	}

	public override void BuyProduct(string productId)
	{
		IAP.purchaseConsumableProduct(productId, delegate(bool didSucceed, string error) 
		{
			if (onProductPurchase != null)
			{
				// The plugin's error text is not passed on, and the order id is always "0".
				onProductPurchase(didSucceed, productId, "0");
			}
		});
	}

	private void OnBillingSupported()
	{
		IsInit = true;
	}
	
	private void OnBillingNotSupported(string message)
	{
		IsInit = false;
		Debug.LogWarning("Billing not supported <" + message + ">");
	}
}
