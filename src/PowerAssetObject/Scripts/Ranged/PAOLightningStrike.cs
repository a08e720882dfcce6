/*
 * Kills up to a configured number of on-screen, living AI units, leftmost first, by attaching a
 * pooled Lightning effect to each one and killing it with the Lightning element. Kills are
 * credited to the power in the statistics. currentCount tracks the effects still out, and
 * completion is signalled when none remain, or at once if there are no targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PAOLightningStrike : PowerAssetObject
{
	[SerializeField]
	[Header("Lightning")]
	private int lightningCount;

	private int currentCount;

	public override IEnumerator Setup(Data.ConsumablePower consumable, int levelIndex)
	{
		yield return StartCoroutine(base.Setup(consumable, levelIndex));

		// The "Count" field is rounded to an int and sets both the target cap and the preload
		// size.
		lightningCount = Mathf.RoundToInt(consumable.GetFieldValue("Count", levelIndex));

		if (!MonoSingleton<Effects>.Instance.Has(EEffectType.Lightning))
		{
			yield return StartCoroutine(MonoSingleton<Effects>.Instance.Preload(EEffectType.Lightning, lightningCount));
		}
	}

	public override void Activate()
	{
		base.Activate();
		UnitController[] targets = GetStrikableUnits();
		int toActivate = lightningCount;

		if (targets.Length < lightningCount)
		{
			toActivate = targets.Length;
		}

		// Each target goes through ActivateOnTarget, so the count, effect and kill logic is shared
		// with single-target activation.
		for (int i = 0; i < toActivate; i++)
		{
			ActivateOnTarget(targets[i]);
        }

		if (currentCount == 0 && onCompleted != null)
			onCompleted();
    }

	public override void ActivateOnTarget(UnitController uc)
	{
		// The counter goes up before the effect is fetched, so the count already includes this
		// effect whenever its return handler runs.
		currentCount++;

		Effect effect = MonoSingleton<Effects>.Instance.Get(EEffectType.Lightning);
		effect.onReturned += OnLightningReturned;
		effect.SetTarget(uc);

		AiControls ai = uc.Controls as AiControls;
		if (ai != null)
		{
			// Statistics are forced on for this one kill, with OnRedirectStatistics as the
			// callback, and the unit's own setting is restored afterwards.
			bool useStatistics = ai.useStatistics;
			ai.useStatistics = true;
			ai.Kill(EElementType.Lightning, false, 0.0f, 0.0f, OnRedirectStatistics);
			ai.useStatistics = useStatistics;
		}
		else
		{
			// A unit without AI controls is not killed; it is simply returned to the pool.
			Pool.Return(uc);
		}
	}

	private void OnRedirectStatistics(UnitController controller)
	{
		MonoSingleton<Game>.Instance.Statistics.AddKillWithPower(EElementType.Lightning, (Vector2)controller.transform.position);
	}

	private UnitController[] GetStrikableUnits()
	{
		UnitController[] result = Pool.GetAllUsed<UnitController>();
		List<UnitController> list = new List<UnitController>(result.Length);

		for (int i = 0; i < result.Length; i++)
		{
			UnitController unit = result[i];
			AiControls ai = unit.Controls as AiControls;

			// Filter killed controllers
			if (ai != null && ai.State == AiControls.EState.Alive && unit.Animator.IsOnScreen && !ai.IsAffectedByPower)
			{
				list.Add(unit);
			}
		}

		// Sort list by ascending x
		list.Sort(delegate (UnitController uc0, UnitController uc1)
		{
			Vector3 pos0 = uc0.transform.position;

			return pos0.x.CompareTo(uc1.transform.position.x);
        });

		return list.ToArray();
    }

	private void OnLightningReturned(Effect lightning)
	{
		currentCount--;
		lightning.onReturned -= OnLightningReturned;

		if (currentCount == 0 && onCompleted != null)
			onCompleted();
	}
}
