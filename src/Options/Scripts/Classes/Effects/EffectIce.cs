/*
 * Freezes a unit in an ice block until a weapon hits it, then breaks the ice and kills the unit
 * with ice. SetTarget pauses and locks the unit. For AI units it routes weapon hits through the
 * unit's own event colliders instead of this effect's trigger. HandleCollider performs the kill,
 * unhooks every subscription and clears the stored references. The effect returns to the pool when
 * the break clip completes, or at once if the unit is returned first, and OnPostPoolReturned
 * undoes the freeze for any unit still held.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class EffectIce : Effect
{
	private UnitController controller;
	private AiControls controls;
	private EventCollider2D[] colliders;
	/// <summary>
	/// Set once the unit is killed through the ice, so a later unit return no longer sends this
	/// effect to the pool.
	/// </summary>
	private bool killedUnit;
	/// <summary>
	/// Chooses the one hit source HandleCollider accepts: the unit's event colliders when true,
	/// this object's own trigger when false.
	/// </summary>
	private bool useUnitColliders;

	/// <summary>
	/// Frame in which SetTarget ran; HandleCollider ignores hits that arrive in that same frame.
	/// </summary>
	private int targetFrame;

	private void Start()
	{
		animator.onAnimationCompleted = (Action<string>)Delegate.Combine(animator.onAnimationCompleted, new Action<string>(OnAnimationCompleted));
	}

	public override void SetTarget(UnitController controller, Vector3 offset, float scale, float delay)
	{
		base.SetTarget(controller, offset, scale, delay);
		targetFrame = Time.frameCount;
		this.controller = controller;
		controls = controller.Controls as AiControls;
		killedUnit = false;
		useUnitColliders = false;
		controller.onReturned = (Action<UnitController>)Delegate.Combine(controller.onReturned, new Action<UnitController>(OnUnitReturned));
		controller.SetPlayState(EPlayState.Paused, ELocked.Lock);
		// Multiplies the block's scale by the unit's X scale, e.g. a block at scale 1 on a unit at
		// scale 1.5 becomes 1.5.
		base.transform.localScale *= controller.transform.localScale.x;
		if (controls != null)
		{
			controls.useCollisionEvents = false;
			useUnitColliders = true;
			colliders = controls.GetComponentsInChildren<EventCollider2D>();
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].onTriggerEnter = (Action<Collider2D, Collider2D>)Delegate.Combine(colliders[i].onTriggerEnter, new Action<Collider2D, Collider2D>(OnAiControlTriggerEntered));
			}
		}
	}

	private void OnAiControlTriggerEntered(Collider2D myCollider, Collider2D other)
	{
		HandleCollider(other, isUnitCollider: true);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		HandleCollider(other, isUnitCollider: false);
	}

	private void HandleCollider(Collider2D other, bool isUnitCollider)
	{
		// Hits are accepted only from the selected source, only while AI controls are held, and
		// only from colliders tagged Weapon.
		if (useUnitColliders != isUnitCollider || controls == null || !other.tag.Equals("Weapon") || targetFrame == Time.frameCount)
		{
			return;
		}
		animator.Play("Break");
		killedUnit = true;
		controller.Animator.SetColor(Color.white);
		controller.SetPlayState(EPlayState.Playing, ELocked.Unlock);
		controller.onReturned = (Action<UnitController>)Delegate.Remove(controller.onReturned, new Action<UnitController>(OnUnitReturned));
		controls.useCollisionEvents = true;
		controls.SetAffectedByPower(false);
		// Statistics are forced on only for the Kill call, with OnRedirectStatistics as the
		// callback, and the unit's previous setting is restored afterwards.
		bool useStatistics = controls.useStatistics;
		controls.useStatistics = true;
		controls.Kill(EElementType.Ice, false, 0f, 0f, OnRedirectStatistics);
		controls.useStatistics = useStatistics;
		if (audioController != null)
		{
			audioController.Play();
		}
		if (colliders != null)
		{
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].onTriggerEnter = (Action<Collider2D, Collider2D>)Delegate.Remove(colliders[i].onTriggerEnter, new Action<Collider2D, Collider2D>(OnAiControlTriggerEntered));
			}
		}
		controller = null;
		controls = null;
		colliders = null;
		StopAllCoroutines();
	}

	private void OnUnitReturned(UnitController uc)
	{
		if (!killedUnit)
		{
			Pool.Return(this);
		}
	}

	private void OnAnimationCompleted(string clipName)
	{
		if (clipName.Equals("IceblockBreak"))
		{
			Pool.Return(this);
		}
	}

	private void OnRedirectStatistics(UnitController controller)
	{
		MonoSingleton<Game>.Instance.Statistics.AddKillWithPower(EElementType.Ice, controller.transform.position);
	}

	protected override void OnPostPoolReturned()
	{
		base.OnPostPoolReturned();
		// Reached when the effect is returned while it still holds a unit, for example after the
		// unit itself was returned; this restores the unit's colour, play state and collision
		// events.
		if (controller != null)
		{
			controller.Animator.SetColor(Color.white);
			controller.SetPlayState(EPlayState.Playing, ELocked.Unlock);
			controller.onReturned = (Action<UnitController>)Delegate.Remove(controller.onReturned, new Action<UnitController>(OnUnitReturned));
		}
		if (controls != null)
		{
			controls.useCollisionEvents = true;
			controls.SetAffectedByPower(false);
		}
		if (colliders != null)
		{
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].onTriggerEnter = (Action<Collider2D, Collider2D>)Delegate.Remove(colliders[i].onTriggerEnter, new Action<Collider2D, Collider2D>(OnAiControlTriggerEntered));
			}
		}
		controller = null;
		controls = null;
		colliders = null;
	}
}
