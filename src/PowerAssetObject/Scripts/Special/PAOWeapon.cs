/*
 * Gives the player's weapon a timed element for a configured number of seconds, then signals
 * completion after that much game time. Setup reads the element and duration, PostSetup caches the
 * player's weapon, and Activate uses that cached weapon, so PostSetup must run first.
 */
using System.Collections;

using UnityEngine;

public class PAOWeapon : PowerAssetObject
{
	[HideInInspector]
	[SerializeField]
	[Header("Weapon")]
	private EElementType elementType;

	[HideInInspector]
	[SerializeField]
	private float time;

	[SerializeField]
	[HideInInspector]
	private EIWeapon weapon;

	public override IEnumerator Setup(Data.ConsumablePower consumable, int levelIndex)
	{
		yield return StartCoroutine(base.Setup(consumable, levelIndex));

		elementType = consumable.WeaponElementType;
		time = consumable.GetFieldValue("Time", levelIndex);

		// The fire ring effect is preloaded only for a Fire element with a nonzero duration.
		if (time != 0 && elementType == EElementType.Fire)
		{
			yield return StartCoroutine(MonoSingleton<Effects>.Instance.Preload(EEffectType.FireRing));
        }
	}

	public override IEnumerator PostSetup()
	{
		UnitController player = MonoSingleton<Game>.Instance.GetPlayer(0);

		if (player != null)
		{
			weapon = ((PlayerControls)player.Controls).Weapon;
		}

		yield return null;
    }

	public override void Activate()
	{
		base.Activate();
		StopAllCoroutines();

		// With a duration of zero, no element is added and the power completes at once.
		if (!Mathf.Approximately(time, 0.0f))
		{
			weapon.AddTimedElement(elementType, time);
			StartCoroutine(DoWaitForActivation());
		}
		else if (onCompleted != null)
		{
			onCompleted();
		}
    }

	public override void ActivateOnTarget(UnitController controller)
	{
		base.ActivateOnTarget(controller);

		if (onCompleted != null)
			onCompleted();
	}

	private IEnumerator DoWaitForActivation()
	{
		// The wait runs in game time, so it follows the game's own timing rather than real
		// seconds.
		yield return StartCoroutine(WaitForSecondsGameTime.Go(time));

		if (onCompleted != null)
			onCompleted();
	}

	public override void Reset()
	{
		base.Reset();
		// Stopping the wait prevents a late completion signal; the timed element itself is left on
		// the weapon.
		StopAllCoroutines();
    }
}
