/*
 * Freezes up to a set number of on-screen, living AI units by attaching a pooled Ice effect to
 * each one, while a storm particle system plays at the top centre of the screen. The number of
 * effects still out is counted in currentCount, and the last effect returned to the pool
 * deactivates the storm and signals completion. The particles follow the game's pause and play
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PAOIceStorm : PowerAssetObject
{
	[SerializeField]
	[HideInInspector]
	[Header("Ice")]
	private int iceCount;

	[SerializeField]
	[Header("Particles")]
	private ParticleSystem stormParticles;

	private int currentCount;

	private void Start()
	{
		// The screen point at half the width and the full height is the top centre, so the storm
		// sits at the top edge of the camera view.
		Vector2 point = (Vector2)Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height));

		stormParticles.transform.position = point;

		GameTime.onPlayStateChanged += OnPlayStateChanged;
    }

	private void OnDestroy()
	{
		GameTime.onPlayStateChanged -= OnPlayStateChanged;
    }

	public override IEnumerator Setup(Data.ConsumablePower consumable, int levelIndex)
	{
		yield return StartCoroutine(base.Setup(consumable, levelIndex));

		// The "Count" field is stored as a float and rounded here; 2.5 becomes 2 under Mathf's
		// banker's rounding.
		iceCount = Mathf.RoundToInt(consumable.GetFieldValue("Count", levelIndex));

		if (!MonoSingleton<Effects>.Instance.Has(EEffectType.Ice))
		{
			// The pool is preloaded with one Ice effect per possible target.
			yield return StartCoroutine(MonoSingleton<Effects>.Instance.Preload(EEffectType.Ice, iceCount));
		}
	}

	public override void Activate()
	{
		base.Activate();

		UnitController[] targets = GetStrikableUnits();
		// Targets arrive sorted by x, so the leftmost units are chosen first; with 5 targets and a
		// count of 3, the three leftmost are frozen.
		int toActivate = Mathf.Min(targets.Length, iceCount);

		for (int i = 0; i < toActivate; i++)
		{
			UnitController target = targets[i];
			AiControls ai = target.Controls as AiControls;

			if (ai != null)
			{
				// Marking the unit makes GetStrikableUnits skip it, so a later storm or lightning
				// strike will not target it twice.
				ai.SetAffectedByPower(true);
			}

			Effect effect = MonoSingleton<Effects>.Instance.Get(EEffectType.Ice);
			effect.onReturned += OnIceReturned;
			effect.SetTarget(target);

			currentCount++;
		}

		// When nothing was frozen, the power completes at once and the particles never start.
		if (currentCount == 0 && onCompleted != null)
			onCompleted();
		else
			stormParticles.Play();
    }

	public override void ActivateOnTarget(UnitController controller)
	{
		base.ActivateOnTarget(controller);

		AiControls ai = controller.Controls as AiControls;

		if (ai != null)
		{
			ai.SetAffectedByPower(true);
		}

		Effect effect = MonoSingleton<Effects>.Instance.Get(EEffectType.Ice);
		effect.onReturned += OnIceReturned;
		effect.SetTarget(controller);

		currentCount++;
		stormParticles.Play();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		stormParticles.Stop();
	}

	private UnitController[] GetStrikableUnits()
	{
		// Candidates are pooled units in use that have AI controls, are alive, are on screen and
		// are not already affected by a power.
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

	private void OnIceReturned(Effect ice)
	{
		currentCount--;
		ice.onReturned -= OnIceReturned;

		if (currentCount == 0)
		{
			// Deactivate stops the particles before completion is signalled.
			Deactivate();

			if (onCompleted != null)
				onCompleted();
		}
	}
	private void OnPlayStateChanged(EPlayState state)
	{
		// Pause and play events are ignored unless the storm was playing or paused, so a stopped
		// storm is not restarted.
		if (!stormParticles.isPlaying && !stormParticles.isPaused)
			return;

		if (state == EPlayState.Playing)
		{
			stormParticles.Play();
		}
		else if (state == EPlayState.Paused)
		{
			stormParticles.Pause();
		}
	}
}
