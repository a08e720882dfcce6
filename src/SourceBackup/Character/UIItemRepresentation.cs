/*
 * Each Setup records the item id and sets the lock overlay through SetLock. The consumable version
 * takes the lock from the consumable's unlock state and can show the tutorial marker. The
 * equipment version takes the icon from the atlas by IconName and always hides the marker. Missing
 * optional objects are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icon of one shop item (weapon, outfit or consumable) in the character shop list.
/// </summary>
public class UIItemRepresentation : MonoBehaviour
{
	#region Fields
	[Header("Icon")]
	[SerializeField]
	private Image _icon;
	[SerializeField]
	private SpriteAtlas _atlas;

	[Header("Overlays")]
	[SerializeField]
	private GameObject _lockedObj;
	[SerializeField]
	private GameObject _tutorialObj;
	#endregion

	#region Properties
	public int Id { get; private set; }
	public bool IsLocked { get; private set; }
	#endregion

	#region Public
	public void Setup(int consumableId, bool showTutorial)
	{
		Id = consumableId;

		Data.Consumable consumable = DataStorage.Consumables.Get(consumableId);
		// An id with no consumable entry is shown locked.
		SetLock(consumable == null || !consumable.IsUnlocked());

		if (_tutorialObj != null)
			_tutorialObj.SetActive(showTutorial);
	}

	public void Setup(int id, EEquipmentType type, bool isUnlocked)
	{
		Id = id;

		Data.Equipment equipment = DataStorage.Equipment.Get(id);
		if (equipment != null && _atlas != null && _icon != null)
		{
			Sprite sprite = _atlas.GetSprite(equipment.IconName);
			// A missing sprite keeps the previous icon, which may belong to an earlier item if
			// this element is set up again.
			if (sprite != null)
				_icon.sprite = sprite;
		}

		SetLock(!isUnlocked);

		if (_tutorialObj != null)
			_tutorialObj.SetActive(false);
	}

	public void SetLock(bool locked)
	{
		IsLocked = locked;

		if (_lockedObj != null)
			_lockedObj.SetActive(locked);
	}
	#endregion
}
