/*
 * Shows a purchasable item by calling the base Set, then filling an optional name plus soft and
 * hard prices; a price text is hidden when its price is 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILockablePricedContent : UILockableContent
{
	[Header("Name")]
	[SerializeField]
	private Text textName;
	[SerializeField]
	[Header("Price")]
	protected Text textPriceSoft;
	[SerializeField]
	protected Text textPriceHard;

	public virtual void Set(int id, string name, int softPrice, int hardPrice, bool isUnlocked)
	{
		Set(id, null, isUnlocked, 0f);

		if (textName != null)
		{
			textName.text = name;
		}

		// "#,##0" groups thousands with the current culture's separator, for example 12500 becomes
		// "12,500".
		textPriceSoft.text = softPrice.ToString("#,##0");
		textPriceHard.text = hardPrice.ToString("#,##0");
		textPriceSoft.gameObject.SetActive(softPrice != 0);
		textPriceHard.gameObject.SetActive(hardPrice != 0);
	}
}
