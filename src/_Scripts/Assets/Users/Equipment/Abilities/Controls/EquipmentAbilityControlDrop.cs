/*
 * Raises the chance of one drop type in the wave drop option of the current level. Setup caches
 * the level controller and wave loader, subscribes to level restarts and calls SetDrop. SetDrop
 * takes the first random-distribution element for the ability's drop type, or adds a new one with
 * zero chance, and applies the ability's percentage to it as a temporary random modifier.
 */
using System.Collections;
using Data;
using UnityEngine;
public class EquipmentAbilityControlDrop : EquipmentAbilityControl
{
	[SerializeField]
	private EquipmentAbilityDrop abilityDrop;
	private LevelController levelController;
	private WaveLoader waveLoader;
	public override IEnumerator Setup(EquipmentItem equipment, EquipmentAbility ability)
	{
		yield return StartCoroutine(base.Setup(equipment, ability));
		abilityDrop = ability as EquipmentAbilityDrop;
		levelController = MonoSingleton<LevelController>.Instance;
		if (levelController != null)
		{
			waveLoader = levelController.WaveLoader;
		}
		if (levelController != null)
		{
			levelController.onLevelRestarted += OnLevelRestarted;
		}
		SetDrop();
	}
	private void SetDrop()
	{
		if (levelController == null || waveLoader == null)
		{
			return;
		}
		WaveOptionDrop option = waveLoader.GetOption<WaveOptionDrop>();
		if (option == null)
		{
			return;
		}
		WODElement[] elements = option.GetElements(abilityDrop.DropType);
		WODElement element = null;
		for (int i = 0; i < elements.Length; i++)
		{
			WODElement candidate = elements[i];
			if (candidate.DistributionType == WODElement.EDistributionType.Random)
			{
				element = candidate;
				break;
			}
		}
		if (element == null)
		{
			element = new WODElement();
			element.SetRandom(abilityDrop.DropType, 0f, 1, 1);
			option.AddElement(element, false);
		}
		// The percentage is given out of 100, so 25 becomes a modifier of 0.25.
		element.SetTemporaryRandomModifier(abilityDrop.Percentage / 100f);
	}
	private void OnLevelRestarted()
	{
	}
}
