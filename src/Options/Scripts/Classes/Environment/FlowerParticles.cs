/*
 * Particle emitter that follows one AI unit and plays while attached to it. SetTarget subscribes
 * to the unit's return, AI state and power events. Clear runs on return, on death or when the
 * owner calls it; it unsubscribes, stops emission and deactivates the object either at once or two
 * seconds later. Play-state changes, from the game or the owner, only pause or resume a system
 * that is already playing or paused, so a stopped one stays stopped.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class FlowerParticles : MonoBehaviour, IPausable
{
	private UnitController controller;

	private AiControls controls;

	[SerializeField]
	[HideInInspector]
	private ParticleSystem ps;

	/// <summary>
	/// The owner uses this to find a free instance: it stays true while the system still has live
	/// particles or is playing.
	/// </summary>
	public bool IsAlive => ps.IsAlive();

	private void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}

	private void Start()
	{
		GameTime.onPlayStateChanged = (Action<EPlayState>)Delegate.Combine(GameTime.onPlayStateChanged, new Action<EPlayState>(OnPlayStateChanged));
	}

	private void OnDestroy()
	{
		GameTime.onPlayStateChanged = (Action<EPlayState>)Delegate.Remove(GameTime.onPlayStateChanged, new Action<EPlayState>(OnPlayStateChanged));
	}

	private void LateUpdate()
	{
		// Runs in LateUpdate, so the emitter takes the unit's position after the unit's own
		// updates for the frame.
		if (controller != null)
		{
			base.transform.position = controller.transform.position;
		}
	}

	public void SetTarget(UnitController controller)
	{
		this.controller = controller;
		controls = controller.Controls as AiControls;
		controller.onReturned = (Action<UnitController>)Delegate.Combine(controller.onReturned, new Action<UnitController>(OnUnitReturned));
		if (controls != null)
		{
			controls.onStateChanged = (Action<AiControls, AiControls.EState>)Delegate.Combine(controls.onStateChanged, new Action<AiControls, AiControls.EState>(OnStateChanged));
			controls.onAffectedByPowerChanged = (Action<bool>)Delegate.Combine(controls.onAffectedByPowerChanged, new Action<bool>(OnAffectedByPowerChanged));
		}
		ps.Play();
	}

	public bool IsTarget(UnitController controller)
	{
		if (this.controller != null)
		{
			return this.controller.Equals(controller);
		}
		return false;
	}

	public void SetPlayState(EPlayState state, ELocked lockedState = ELocked.None)
	{
		switch (state)
		{
		case EPlayState.Playing:
			if (ps.isPlaying || ps.isPaused)
			{
				ps.Play();
			}
			break;
		case EPlayState.Paused:
		case EPlayState.Stop:
			if (ps.isPlaying || ps.isPaused)
			{
				ps.Pause();
			}
			break;
		}
	}

	public void SetTimeScale(float value)
	{
	}

	public void Clear(bool isForced)
	{
		ps.Stop();
		if (controller != null)
		{
			controller.onReturned = (Action<UnitController>)Delegate.Remove(controller.onReturned, new Action<UnitController>(OnUnitReturned));
		}
		if (controls != null)
		{
			controls.onStateChanged = (Action<AiControls, AiControls.EState>)Delegate.Remove(controls.onStateChanged, new Action<AiControls, AiControls.EState>(OnStateChanged));
			controls.onAffectedByPowerChanged = (Action<bool>)Delegate.Remove(controls.onAffectedByPowerChanged, new Action<bool>(OnAffectedByPowerChanged));
		}
		controller = null;
		controls = null;
		// A non-forced clear lets existing particles fade for two seconds of Unity's scaled time
		// before deactivating; the coroutine is started only while the object is active.
		if (isForced)
		{
			base.gameObject.SetActive(value: false);
		}
		else if (base.gameObject.activeSelf)
		{
			StartCoroutine(DoReturnDelay(2f));
		}
	}

	private void OnAffectedByPowerChanged(bool affected)
	{
		// Emission stops while the unit is affected by a power and resumes when it is not.
		if (affected)
		{
			ps.Stop();
		}
		else
		{
			ps.Play();
		}
	}

	private void OnUnitReturned(UnitController uc)
	{
		Clear(isForced: false);
	}

	private void OnStateChanged(AiControls controls, AiControls.EState state)
	{
		// Only the Dead state detaches the emitter.
		if (state == AiControls.EState.Dead)
		{
			Clear(isForced: false);
		}
	}

	private void OnPlayStateChanged(EPlayState state)
	{
		if (ps.isPlaying || ps.isPaused)
		{
			if (state == EPlayState.Playing)
			{
				ps.Play();
			}
			else if (state == EPlayState.Paused)
			{
				ps.Pause();
			}
		}
	}

	private IEnumerator DoReturnDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		base.gameObject.SetActive(value: false);
	}
}
