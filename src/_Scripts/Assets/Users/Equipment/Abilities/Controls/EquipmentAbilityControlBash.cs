/*
 * An equipment ability control that adds the ability's Value to the bash time of any AI unit the
 * equipped item hits. Setup must run first so that the ability data is cast. hitCount is cleared
 * on Equip, Reequip and Reset, and it limits First-type abilities to one successful bash. An
 * optional list of unit ids restricts which units qualify.
 */
using System.Collections;
using Data;
using UnityEngine;
public class EquipmentAbilityControlBash : EquipmentAbilityControl
{
	[SerializeField]
	private EquipmentAbilityBash abilityBash;
	private int hitCount;
	public override IEnumerator Setup(EquipmentItem equipment, EquipmentAbility ability)
	{
		yield return StartCoroutine(base.Setup(equipment, ability));
		abilityBash = ability as EquipmentAbilityBash;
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
		if (abilityBash.Type == EquipmentAbilityBash.EType.First && hitCount != 0)
		{
			isValid = false;
		}
		if (!isValid)
		{
			return;
		}
		AiControls aiControls = controller.Controls as AiControls;
		// Only living AI units that have a bashable ability count. Any other target leaves
		// hitCount unchanged, so a First-type charge is not used up on it.
		if (!(aiControls == null) && aiControls.State != AiControls.EState.Dead)
		{
			AbilityControlBashable ability = aiControls.GetAbility<AbilityControlBashable>();
			if (ability != null)
			{
				ability.SetBashTime(ability.BashTime + abilityBash.Value);
				hitCount++;
			}
		}
	}
	private bool IsValidUnit(int unitId)
	{
		if (!abilityBash.AffectsSpecificUnits)
		{
			return true;
		}
		for (int i = 0; i < abilityBash.UnitIds.Length; i++)
		{
			if (abilityBash.UnitIds[i] == unitId)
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
