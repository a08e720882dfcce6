// Stand-in for Prime31's Google IAB / IAP combo (global namespace, as the game uses them). The store answers unpaid:
// products can be listed, every purchase fails with "unpaid" unless a test approved that one purchase beforehand.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPProduct
{
	public string productId, title, description, price, currencyCode;
}

public class GooglePurchase
{
	public string productId, signature, originalJson;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;

	internal static void RaiseBilling(bool supported, string message)
	{
		if (supported) billingSupportedEvent?.Invoke();
		else billingNotSupportedEvent?.Invoke(message);
	}

	internal static void RaisePurchase(GooglePurchase purchase, string error)
	{
		if (purchase != null) purchaseSucceededEvent?.Invoke(purchase);
		else purchaseFailedEvent?.Invoke(error, 6);
	}
}

public static class IAP
{
	public static string ProductPrice = "$0.99";
	public static string CurrencyCode = "USD";

	static readonly HashSet<string> approved = new HashSet<string>();
	static int orders;

	// Test hook: lets the next purchase of this product succeed (once).
	public static void TestApproveNextPurchase(string productId)
	{
		approved.Add(productId);
	}

	public static void init(string androidPublicKey)
	{
		Debug.Log("IAP.init");
		GoogleIABManager.RaiseBilling(!string.IsNullOrEmpty(androidPublicKey), "No public key");
	}

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		var products = new List<IAPProduct>();
		foreach (string sku in androidSkus) {
			products.Add(new IAPProduct { productId = sku, title = sku, description = string.Empty, price = ProductPrice, currencyCode = CurrencyCode });
		}
		IAPCallbacks.Later(() => completionHandler(products));
	}

	public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		if (!approved.Remove(productId)) {
			Debug.Log("IAP purchase of " + productId + " failed: unpaid");
			GoogleIABManager.RaisePurchase(null, "unpaid");
			completionHandler(false, "unpaid");
			return;
		}
		string order = "TEST." + (++orders);
		var purchase = new GooglePurchase {
			productId = productId, signature = string.Empty,
			originalJson = "{\"orderId\":\"" + order + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0}",
		};
		Debug.Log("IAP purchase of " + productId + " approved by test");
		GoogleIABManager.RaisePurchase(purchase, null);
		completionHandler(true, string.Empty);
	}
}

// The store's answers reach the game on a later frame, as the plug-in's UnitySendMessage calls do.
public class IAPCallbacks : MonoBehaviour
{
	static IAPCallbacks s_Runner;
	readonly List<Action> pending = new List<Action>();

	internal static void Later(Action answer)
	{
		if (s_Runner == null) {
			var go = new GameObject("IAPCallbacks");
			DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<IAPCallbacks>();
		}
		s_Runner.pending.Add(answer);
	}

	void Update()
	{
		Action[] answers = pending.ToArray();
		pending.Clear();
		foreach (Action answer in answers) answer();
	}
}
