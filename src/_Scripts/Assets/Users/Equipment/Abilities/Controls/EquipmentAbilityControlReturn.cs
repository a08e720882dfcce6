/*
 * Sends a thrown weapon back to its thrower when it hits a unit. Unlike the other hit-based
 * controls, this one raises hitCount on every hit before any filtering. A First-type ability
 * therefore returns only on the first hit since the last Equip, Reequip or Reset, whether or not
 * that unit is listed.
 */
using System.Collections;
using Data;
using UnityEngine;
public class EquipmentAbilityControlReturn : EquipmentAbilityControl
{
	[SerializeField]
	private EquipmentAbilityReturn abilityReturn;
	private int hitCount;
	public override IEnumerator Setup(EquipmentItem equipment, EquipmentAbility ability)
	{
		yield return StartCoroutine(base.Setup(equipment, ability));
		abilityReturn = ability as EquipmentAbilityReturn;
	}
	public override void Equip(UnitController controller)
	{
		base.Equip(controller);
		hitCount = 0;
	}
	public override void Reequip()
	{
		base.Reequip();
		hitCount = 0;
	}
	public override void OnUnitHit(UnitController controller)
	{
		base.OnUnitHit(controller);
		hitCount++;
		bool shouldReturn = true;
		if (abilityReturn.Type == EquipmentAbilityReturn.EType.First && hitCount != 1)
		{
			shouldReturn = false;
		}
		if (shouldReturn && abilityReturn.AffectsSpecificUnits)
		{
			bool isListed = false;
			for (int i = 0; i < abilityReturn.UnitIds.Length; i++)
			{
				if (abilityReturn.UnitIds[i] == controller.Id)
				{
					isListed = true;
					break;
				}
			}
			shouldReturn = isListed;
		}
		if (shouldReturn)
		{
			// An item that is not a throwable weapon never returns.
			EIThrowableWeapon weapon = equipment as EIThrowableWeapon;
			if (weapon != null)
			{
				weapon.ReturnToSender();
			}
		}
	}
	public override void Reset()
	{
		base.Reset();
		hitCount = 0;
	}
}
