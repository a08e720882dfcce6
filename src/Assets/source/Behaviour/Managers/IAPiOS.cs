/*
 * IAPManager uses this backend on iPhone players when an iOS key is set. Here Init,
 * FetchProductList and BuyProduct have empty bodies and raise no callbacks.
 */
using UnityEngine;

public class IAPiOS : AbstractIAPType 
{
	public IAPiOS() 
	{
	}
	
	public override void Init(string key) 
	{
	}
	
	public override void FetchProductList(params string [] productIds) 
	{
	}
	
	public override void BuyProduct(string productId) 
	{
	}

	private void OnProductListRequestFailed(string obj)
	{
	}
}
