/*
 * Applies a consumable power to units hit by the equipped item. Setup casts the ability data and
 * then waits while the level's consumable system sets up the ability's consumable id, so a
 * LevelController instance must exist. OnUnitHit filters hits by the optional unit-id list and,
 * for First-type abilities, by hitCount, which Equip, Reequip and Reset clear.
 */
using System.Collections;
using Data;
using UnityEngine;
public class EquipmentAbilityControlPower : EquipmentAbilityControl
{
	[SerializeField]
	private EquipmentAbilityPower abilityPower;
	private int hitCount;
	public override IEnumerator Setup(EquipmentItem equipment, EquipmentAbility ability)
	{
		yield return StartCoroutine(base.Setup(equipment, ability));
		abilityPower = ability as EquipmentAbilityPower;
		yield return StartCoroutine(MonoSingleton<LevelController>.Instance.Consumable.SetupAdditional(new int[1] { abilityPower.ConsumableId }));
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
		bool isValid = IsValidUnit(controller.Id);
		if (abilityPower.Type == EquipmentAbilityPower.EType.First && hitCount != 0)
		{
			isValid = false;
		}
		if (!isValid)
		{
			return;
		}
		AiControls aiControls = controller.Controls as AiControls;
		// Units already under a power are skipped without counting a hit. For other units,
		// hitCount rises even when the consumable lookup finds no power.
		if (!aiControls.IsAffectedByPower && aiControls.State != AiControls.EState.Dead)
		{
			ConsumablePower consumablePower = DataStorage.Consumables.Get(abilityPower.ConsumableId) as ConsumablePower;
			if (consumablePower != null)
			{
				consumablePower.Apply(controller);
			}
			hitCount++;
		}
	}
	private bool IsValidUnit(int unitId)
	{
		if (!abilityPower.AffectsSpecificUnits)
		{
			return true;
		}
		for (int i = 0; i < abilityPower.UnitIds.Length; i++)
		{
			if (abilityPower.UnitIds[i] == unitId)
			{
				return true;
			}
		}
		return false;
	}
	public override void Reset()
	{
		base.Reset();
		hitCount = 0;
	}
}
