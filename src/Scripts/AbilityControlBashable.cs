/*
 * Reacts to incoming hits on a unit. When a hit is shielded, or shielding is not required,
 * DoPostCheckObject stops the unit, plays sound, animation and screen shake, and restarts the
 * DoWaitToWalk coroutine. That coroutine pushes the unit along a short arc, waits BashTime and
 * then restores its movement. Points are not recorded during the hit check; they are flagged and
 * recorded on the next DoUpdate, capped by MaximumNumberOfPointHits until Reset clears the count.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlBashable : AbilityControl 
{
    [SerializeField]
    private Data.AbilityBashable ability;

    [SerializeField]
    private bool _isBashed;

    public bool IsBashed { get { return _isBashed; } }

    public float BashTime { get; private set; }

	/// <summary>
	/// Set by a bash and consumed by the next DoUpdate, so each bash records at most one statistic.
	/// </summary>
	private bool givePoints;
	private int currentPointBashes;

	/// <summary>
	/// Resting local height captured in DoStart; the knockback arc starts and ends at it.
	/// </summary>
	private float yPosition;

	public override IEnumerator Setup (Controls controls, Data.Ability ability) 
	{
        this.ability = ability as Data.AbilityBashable;
        BashTime = this.ability.BashTime;

        yield return StartCoroutine(base.Setup(controls, ability));
	}

	public override void DoStart () 
	{
		base.DoStart ();
		yPosition = transform.localPosition.y;
	}

	public override void DoUpdate (float dt) 
	{
		base.DoUpdate(dt);

		if(givePoints) 
		{
			currentPointBashes++;
			givePoints = false;
			Game.Instance.Statistics.AddBash(transform.position, controls.Controller.Id);
		}
	}

	public override bool DoPostCheckObject (Object obj, bool value) 
	{
		base.DoPostCheckObject(obj, value);

		if(value || !ability.RequireShielding) 
		{
			if(isEnabled) 
			{
				_isBashed = true;
				if(controls.AudioController != null)
					controls.AudioController.Play(EAudioClip.Bash);

				// Every bash restores the configured wait, so a value from SetBashTime lasts only
				// until the next bash.
				BashTime = ability.BashTime;

				EIThrowableWeapon weapon = obj as EIThrowableWeapon;
				// True when the weapon is to the right of the unit; a missing or non-throwable
				// object gives false.
				bool isKnockbackLeft = weapon != null && weapon.transform.position.x > transform.position.x;

				// String-based StopCoroutine only stops coroutines started by the same string, so
				// both calls use the name; a second bash restarts the knockback and the wait from
				// the beginning.
				base.StopCoroutine("DoWaitToWalk");
				base.StartCoroutine("DoWaitToWalk", isKnockbackLeft);

				controls.SetMovementDirection(Vector2.zero);

                if(!string.IsNullOrEmpty(ability.Animation)) 
                {
                    controls.Controller.Animator.Play(ability.Animation);
                }

				// -1 means no cap; with a cap of 3, the fourth and later bashes before Reset give
				// no points.
				if(ability.MaximumNumberOfPointHits == -1 || currentPointBashes < ability.MaximumNumberOfPointHits) 
					givePoints = true;

                if(ability.ShouldShakeScreen) 
                {
                    CameraShake.Instance.ShakeCamera(ability.ShakeModifier, ability.ShakeDuration, ability.ShakeDirection);
                }
			}
		}

		return value;
	}

	public override void DoDeath () 
	{
		base.DoDeath();

		givePoints = false;
		base.StopCoroutine("DoWaitToWalk");
	}

	private IEnumerator DoWaitToWalk(bool knockbackLeft) 
	{
        if(ability.IsKnockbackAble) 
        {
            float progress = 0;
            float startX = transform.localPosition.x;
            float knockbackAmount = knockbackLeft ? -ability.KnockBackAmount : ability.KnockBackAmount;

		    while(progress < 1) 
            {
                // Progress is scaled by GameTime.TimeScale and spread over ability.Duration
                // seconds; the clamp keeps the last step from passing the target.
                progress += Time.deltaTime * GameTime.TimeScale / ability.Duration;
			    progress = Mathf.Clamp01(progress);

                // With knockbackLeft the amount is negated, so the unit ends at startX +
                // KnockBackAmount; e.g. startX 2 and amount 1 end at 3, otherwise at 1.
                float x = Mathf.Lerp(startX, startX - knockbackAmount, progress);
                // The sine lifts the unit to full KnockBackJumpHeight at progress 0.5 and brings
                // it back to yPosition at 1.
                float y = yPosition + Mathf.Sin(progress * Mathf.PI) * ability.KnockBackJumpHeight;
			    transform.localPosition = new Vector2(x, y);

                yield return null;
            }
        }

        float time = 0.0f;
        // BashTime is read every frame, so SetBashTime during the wait shortens or lengthens it.
        while(time < BashTime) 
        {
            time += Time.deltaTime * GameTime.TimeScale;
            yield return null;
        }

		if(ability.ReturnToDefault) 
			controls.Controller.Animator.PlayDefault();
		controls.SetMovementDirection(controls.InitialMoveDirection);
		_isBashed = false;
	}

    public void SetBashTime(float time) 
    {
        BashTime = time;
    }

	public override void Reset () 
	{
		base.Reset();

        isEnabled = ability.IsEnabled;
		currentPointBashes = 0;
        BashTime = ability.BashTime;
		_isBashed = givePoints = false;
		base.StopCoroutine("DoWaitToWalk");
	}
}
