using UnityEngine;

/// <summary>
/// Shows the banner of the selected shop tab.
/// </summary>
public class UIShopBannerParent : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _banners = new GameObject[0];

	public void ChangeBanner(int index)
	{
		for (int i = 0; i < _banners.Length; i++)
		{
			if (_banners[i] != null)
				_banners[i].SetActive(i == index);
		}
	}
}
