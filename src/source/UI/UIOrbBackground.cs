using UnityEngine;

/// <summary>
/// Background of the rune orbs in the game HUD: one variant per number of orbs.
/// </summary>
public class UIOrbBackground : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _variants = new GameObject[0];

	/// <summary>
	/// Value 3 shows only index 2; zero or beyond the array hides all.
	/// </summary>
	public void SetValue(int value)
	{
		for (int i = 0; i < _variants.Length; i++)
			_variants[i].SetActive(i == value - 1);
	}
}
