using UnityEngine;

/// <summary>
/// Rune totem shown in the consumable shop; its icons show the consumable's skill level.
/// </summary>
public class UITotem : MonoBehaviour
{
	[SerializeField]
	private int _consumableId;

	[Header("Level icons (index = skill level)")]
	[SerializeField]
	private GameObject[] _levelIcons = new GameObject[0];

	public int ConsumableId
	{
		get { return _consumableId; }
	}

	/// <summary>
	/// Icons up to and including the skill level are shown: level 2 turns on icons 0, 1 and 2. A
	/// missing consumable counts as level 0.
	/// </summary>
	public void SetIcons()
	{
		Data.Consumable consumable = DataStorage.Consumables.Get(_consumableId);
		int level = consumable != null ? consumable.GetSkillLevel() : 0;

		for (int i = 0; i < _levelIcons.Length; i++)
			_levelIcons[i].SetActive(i <= level);
	}
}
