using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation that also shows a price. The price text is formatted with thousands grouping before
/// the fitter measures it.
/// </summary>
public class UIFormBuyConfirmation : UIFormConfirmation
{
	// Price
	[SerializeField][Header("Price")]
	Text textPrice = null;

	[SerializeField]
	UICustomFitter priceFitter = null;

	// Set
	public void Set(int price, OnConfirmationEvent confirmationEvent)
	{
		textPrice.text = price.ToString("#,##0");

		// Has to be done AFTER setting
		priceFitter.Set();

		// Parent set
		Set(confirmationEvent);
	}

	public void Set(int price, OnConfirmationParamEvent confirmationParamEvent, object paramObj)
	{
		textPrice.text = price.ToString("#,##0");

		// Has to be done AFTER setting
		priceFitter.Set();

		// Parent set
		Set(confirmationParamEvent, paramObj);
	}
}
