/*
 * Gives a unit a last charge instead of dying. When an unshielded hit arrives while life is 1 or
 * less, DoPostCheckObject turns off the unit's own collider and switches on a separate damaging
 * circle collider built in PostSetup. DoFixedUpdate keeps that collider on the unit and runs the
 * charge: an optional wait, movement left to ForwardXPosition, another optional wait, then
 * movement right to BackXPosition. At that point a poof effect is spawned and the unit goes back
 * to the pool. Kills by the charge collider go to a separate statistic, and Reset restores facing,
 * flags and the AI statistics flag.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlBerserker : AbilityControl 
{
	#region Main
	[SerializeField]
	private Data.AbilityBerserker ability;
	#endregion

	#region States
	/// <summary>
	/// Which leg of the charge is running; becomes false once ForwardXPosition is passed.
	/// </summary>
	private bool isMovingForward = true;
	/// <summary>
	/// Set when the charge starts; later hits are answered true without starting it again.
	/// </summary>
	private bool isUsed = false;
	/// <summary>
	/// The AI statistics flag as it was before any charge, put back in Reset.
	/// </summary>
	private bool originalUseStatistics;
	#endregion

	#region Collider
	[SerializeField]
	private GameObject colliderObj;
	[SerializeField]
	private Rigidbody2D colliderRigidbody;
	[SerializeField]
	private EIWeapon weapon;
	#endregion

	#region Delay
	/// <summary>
	/// Seconds left of the current wait; the leg's movement starts when it drops below zero.
	/// </summary>
	private float delay;
	#endregion

	#region Position
	private float deactivateXPosition;
	#endregion

	private void Awake()  
	{
		// Only covers a weapon already assigned in the inspector; PostSetup creates a new weapon
		// and hooks that one too.
		if(weapon != null)
			weapon.onRedirectStatistics = OnRedirectWeaponStatistics;

		// World x of the right screen edge minus 1.5 units; on the way back, the charge collider
		// is switched off past it.
		deactivateXPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0)).x;
		deactivateXPosition -= 1.5f;
	}

	public override IEnumerator Setup (Controls controls, Data.Ability ability)  
	{
		this.ability = ability as Data.AbilityBerserker;

        AiControls ai = controls as AiControls;
        if(ai != null)
            originalUseStatistics = ai.useStatistics;

        if(!Effects.Instance.Has(this.ability.DeathEffect))
            yield return StartCoroutine(Effects.Instance.Preload(this.ability.DeathEffect));

		yield return StartCoroutine(base.Setup(controls, ability));
	}

	public override IEnumerator PostSetup() 
	{
		yield return StartCoroutine(base.PostSetup());

		colliderObj = new GameObject("Berserker Collider");
		colliderObj.tag = ability.Tag;
		colliderObj.transform.parent = transform;
		// Parked far away until a charge moves it onto the unit.
		colliderObj.transform.position = new Vector3(1000, 1000, 0);
		colliderObj.transform.localRotation = Quaternion.identity;
		colliderObj.layer = LayerMask.NameToLayer(ability.Layer);
		CircleCollider2D circle = colliderObj.AddComponent<CircleCollider2D>();
		circle.radius = ability.Size;
		circle.offset = ability.Offset;
		colliderRigidbody = colliderObj.AddComponent<Rigidbody2D>();
		// No gravity, so the body stays where MovePosition puts it.
		colliderRigidbody.gravityScale = 0.0f;

		weapon = colliderObj.AddComponent<EIWeapon>();

		weapon.AddElement(ability.Elements, false);
		weapon.SetDamage(ability.Damage, ability.AllowUnitAbilities);

		weapon.onRedirectStatistics += OnRedirectWeaponStatistics;

		colliderObj.SetActive(false);
	}

	public override bool DoPostCheckObject (Object obj, bool value) 
	{
		base.DoPostCheckObject(obj, value);

		// A shielded hit is passed through unchanged.
		if(value) return value;
		if(isUsed) return true;

		// Only a hit taken at 1 life or less starts the charge, and that hit is then reported as
		// true.
		if(controls.Controller.Stats.GetValue(EUnitStat.Life, true) <= 1) 
		{
			isUsed = value = true;

			delay = ability.ForwardDelay;
			EIWeapon w = obj as EIWeapon;
			if(delay > 0) 
			{
				if(!string.IsNullOrEmpty(ability.ForwardDelayAnimation))
					controls.Controller.Animator.Play(ability.ForwardDelayAnimation);
				controls.SetMovementDirection(Vector2.zero);
			}

			// The unit's own collider goes off so it takes no further hits, and the charge
			// collider is moved onto the unit before it is activated.
			controls.SetColliderState(false);
			colliderObj.transform.position = transform.position;
			colliderObj.SetActive(true);

			if(controls.AudioController != null)
				controls.AudioController.Play(EAudioClip.Berserker);

            AiControls ai = controls as AiControls;

            if(ai != null)
                ai.SetState(AiControls.EState.Dead);

			// The weapon that triggered the charge is credited with the kill first; afterwards the
			// unit's own AI statistics are switched off.
			if(w != null)
				Game.Instance.Statistics.AddKill(controls.Controller, w.Elements, w.distanceSinceLastHit, transform.position, null);

            if(ai != null)
                ai.useStatistics = false;
		}

		return value;
	}

	public override void DoFixedUpdate (float dt) 
	{
		base.DoFixedUpdate(dt);

		if(!isUsed)
			return;

		Vector3 position = transform.position;
		// Keeps the charge collider on the unit every physics step, even when the movement
		// behaviour is disabled.
		colliderRigidbody.MovePosition(position);

		if(!ability.IsBehaviourEnabled) 
			return;

		float x = position.x;

		if(isMovingForward) 
		{
			if(delay > 0) 
			{
				delay -= dt;
				if(delay < 0) 
				{
					if(!string.IsNullOrEmpty(ability.ForwardAnimation))
						controls.Controller.Animator.Play(ability.ForwardAnimation);
					controls.SetMovementDirection(new Vector2(-1, 0));
				}
			}
			else if(x < ability.ForwardXPosition) 
			{
				delay = ability.BackDelay;
				if(delay > 0) 
				{
					if(!string.IsNullOrEmpty(ability.BackDelayAnimation))
						controls.Controller.Animator.Play(ability.BackDelayAnimation);
					controls.SetMovementDirection(Vector2.zero);
				}
				else 
				{
					if(!string.IsNullOrEmpty(ability.BackAnimation))
						controls.Controller.Animator.Play(ability.BackAnimation);
					// Makes the unit face right for the return leg; Reset sets it back.
					controls.Controller.Animator.FlipX = true;
					controls.SetMovementDirection(new Vector2(1, 0));
				}

				isMovingForward = false;
			}
		}
		else 
		{
			if(delay > 0) 
			{
				delay -= dt;
				if(delay < 0) 
				{
					if(!string.IsNullOrEmpty(ability.BackAnimation))
						controls.Controller.Animator.Play(ability.BackAnimation);
					controls.Controller.Animator.FlipX = true;
					controls.SetMovementDirection(new Vector2(1, 0));
				}
			}
			else 
			{
				// Switching the collider off near the right edge stops it from dealing damage
				// before the unit leaves the screen.
				if(colliderObj.activeSelf && x > deactivateXPosition) 
					colliderObj.SetActive(false);

				if(x > ability.BackXPosition) 
				{
                    SkeletonRenderer skeletonRenderer = GetComponent<UnitController>().Animator.GetComponent<SkeletonRenderer>();

                    if(skeletonRenderer != null) 
                    {
                        Spine.Bone bone = skeletonRenderer.skeleton.FindBone("beard");
                        // The poof is attached at the beard bone, with its x mirrored when the
                        // bone is flipped.
                        Vector2 offset = new Vector2(bone.flipX ? -bone.worldX : bone.worldX, bone.worldY);

                        Effect effect = Effects.Instance.Get(EEffectType.UnitPoof);
                        effect.SetTarget(transform, offset);
                    }

					Pool.Return(controls.Controller);
				}
			}
		}
	}

	/// <summary>
	/// Kills by the charge collider go to the berserker statistic with the victim's position.
	/// </summary>
	private void OnRedirectWeaponStatistics(UnitController controller) 
	{
		Game.Instance.Statistics.AddBerzerkerKill(controller, controller.transform.position);
	}

	public override void Reset () 
	{
		base.Reset();

		controls.Controller.Animator.FlipX = false;

		isEnabled = ability.IsEnabled;
		isUsed = false;
		delay = 0;
		colliderObj.SetActive(false);
		isMovingForward = true;

        AiControls ai = controls as AiControls;
        if(ai != null)
            ai.useStatistics = originalUseStatistics;
	}
}
