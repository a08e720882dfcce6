/*
 * Fake purchase backend for the editor and debug builds. Init succeeds at once. A fetch waits
 * fetchProductDelay and then returns the configured products. A purchase waits purchaseDelay and
 * then always succeeds with order id "0". It relies on running as a MonoBehaviour, because both
 * delays are coroutines.
 */
using UnityEngine;
using System.Collections;

public class IAPTemporary : AbstractIAPType
{
	private bool isBuyingProduct = false;
	public InAppProduct[]	products = new InAppProduct[0];
	public float 	fetchProductDelay = 2.0f;
	public float 	purchaseDelay = 2.0f;
	
	public override void Init(string key)
	{
		IsInit = true;
		if (onInit != null)
		{
			onInit(true, "Success!");
		}
	}
	
	public override void FetchProductList(params string [] productIds)
	{
		if (IsFetchingProducts)
		{	
			return;
		}
		IsFetchingProducts = true;
		StartCoroutine(DoFetchProductList());
	}
	
	public override void BuyProduct(string productId)
	{
		// Only one fake purchase can be pending; other calls during the delay are dropped without
		// a callback.
		if (isBuyingProduct)
		{
			return;
		}
		isBuyingProduct = true;
		StartCoroutine(DoBuyProduct(productId));
	}
	
	private IEnumerator DoFetchProductList()
	{
		yield return new WaitForSeconds(fetchProductDelay);
		// HasProducts becomes true even when the configured products array is empty.
		HasProducts = true;
		IsFetchingProducts = false;
		if (onProductList != null)
		{
			onProductList(true, products, "Success!");
		}
		yield return null;
	}
	
	private IEnumerator DoBuyProduct(string productId)
	{
		yield return new WaitForSeconds(purchaseDelay);
		isBuyingProduct = false;
		if (onProductPurchase != null)
		{
			onProductPurchase(true, productId, "0");
		}
		yield return null;
	}
}
