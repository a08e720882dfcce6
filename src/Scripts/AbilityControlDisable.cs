/*
 * Turns off a configured set of other abilities the first time a hit is shielded, then turns
 * itself off. Reset puts each resolved ability back to the state recorded in PostSetup.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlDisable : AbilityControl 
{
	[SerializeField]
	private Data.AbilityDisable ability;
	[SerializeField]
	private AbilityControl[] controllers = new AbilityControl[0];
	[SerializeField]
	private bool[] controllersEnabled = new bool[0];

	public override IEnumerator Setup (Controls controls, Data.Ability ability)
	{
		yield return StartCoroutine (base.Setup (controls, ability));
		this.ability = ability as Data.AbilityDisable;
	}

	public override IEnumerator PostSetup ()
	{
		yield return StartCoroutine(base.PostSetup());

		controllers = new AbilityControl[ability.Abilities.Length];
		controllersEnabled = new bool[ability.Abilities.Length];
		for(int i = 0; i < ability.Abilities.Length; i++) 
		{
			// Abilities that cannot be found stay null and are skipped later; their recorded flag
			// stays false.
			AbilityControl ac = controls.GetAbility(ability.Abilities[i]);
			controllers[i] = ac;
			if(ac != null)
				controllersEnabled[i] = ac.isEnabled;
		}

		yield return null;
	}

	public override bool DoPostCheckObject (Object weapon, bool shielded)
	{
		// Unshielded hits, and every hit after the first shielded one, pass through with no
		// effect.
		if(!isEnabled || !shielded) return shielded;

		for(int i = 0; i < controllers.Length; i++) 
		{
			AbilityControl c = controllers[i];
			if(c != null && c.isEnabled) 
				c.isEnabled = false;
		}

		isEnabled = false;
		return shielded;
	}

	public override void Reset () 
	{
		base.Reset();

		isEnabled = ability.IsEnabled;

		for(int i = 0; i < controllers.Length; i++) 
		{
			AbilityControl c = controllers[i];
			if(c != null) 
				c.isEnabled = controllersEnabled[i];
		}
	}
}
