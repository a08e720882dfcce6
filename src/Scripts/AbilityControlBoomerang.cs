/*
 * Decides per hit whether a boomerang weapon is caught: the check passes only while both the data
 * flag and the runtime flag are on and the weapon is not already returning.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlBoomerang : AbilityControl 
{
	[SerializeField]
	private Data.AbilityBoomerang ability;

	public override IEnumerator Setup (Controls controls, Data.Ability ability)
	{
		yield return StartCoroutine(base.Setup (controls, ability));
        this.ability = ability as Data.AbilityBoomerang;
	}

	public override bool DoCheckObject (Object obj, Collider2D otherCollider, Collider2D myCollider) 
	{
		// The direct cast requires obj to be an EIWeapon; any other object throws.
		EIWeapon weapon = (EIWeapon)obj;
		bool result = false;

		if(ability.IsEnabled && isEnabled) 
			result = weapon.State != EIWeapon.EState.Returning;
		
		return result;
	}

	public override void Reset () 
	{
		base.Reset ();
        isEnabled = ability.IsEnabled;
	}
}
