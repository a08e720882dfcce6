using UnityEngine;

/// <summary>
/// Background of the character shop, shown together with the form.
/// </summary>
public class UIShopBackground : MonoBehaviour
{
	public void SetVisibility(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
