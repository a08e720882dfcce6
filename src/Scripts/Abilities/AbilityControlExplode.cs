/*
 * Makes a unit explode and kill AI units around it, either at death or after a delay started at
 * death. DoDeath either explodes at once or arms a countdown that DoUpdate runs down. Explode
 * gathers colliders on the Unit layer in a circle or box, picks the kill path for each AI target,
 * and can shake the camera. OnDrawGizmos draws the same shape from the same offset and size.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlExplode : AbilityControl
{
    [SerializeField] private Data.AbilityExplode ability;
    
    private float timeLeft;
    /// <summary>
    /// Armed only by DoDeath and cleared after the explosion, so the timer fires at most once per
    /// death.
    /// </summary>
    private bool isTimerEnabled;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityExplode)ability;

        timeLeft = this.ability.Timer;

        // The death effect is preloaded so Explode can attach it to targets; when it is not
        // loaded, targets are killed directly instead.
        if(!Effects.Instance.Has(this.ability.DeathEffect))
        {
            yield return StartCoroutine(Effects.Instance.Preload(this.ability.DeathEffect));
        }
    }

    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        // Both the data flag and the runtime flag must be set. With Timer 1.5 and dt 0.5, timeLeft
        // goes 1.0, 0.5, 0.0 and then -0.5, so the explosion comes on the fourth update, because
        // zero does not count.
        if (ability.IsTimerEnabled && isTimerEnabled)
        {
            timeLeft -= dt;

            if (timeLeft < 0)
            {
                Explode();
                isTimerEnabled = false;
            }
        }
    }

    public override void DoDeath()
    {
        base.DoDeath();

        if (ability.IsTimerEnabled)
        {
            isTimerEnabled = true;
            timeLeft = ability.Timer;
        }
        else
        {
            Explode();
        }       
    }

    private void Explode()
    {
        // Figure out collision
        Vector2 worldPosition = (Vector2)transform.position + ability.Offset;
        // Starts as an empty array so the loop still works if neither query runs.
        Collider2D[] cols = new Collider2D[0];

        if(ability.Type == Data.AbilityExplode.EffectType.Circle)
        {
            // Size.x is the radius, and the mask keeps only colliders on the layer named Unit.
            cols = Physics2D.OverlapCircleAll(worldPosition, ability.Size.x, 1 << LayerMask.NameToLayer("Unit"));
        }
        else
        {
            // Size is used as half-extents: Size (2,1) at (0,0) covers (-2,-1) to (2,1).
            Vector2 minPosition = new Vector2(worldPosition.x - ability.Size.x, worldPosition.y - ability.Size.y);
            Vector2 maxPosition = new Vector2(worldPosition.x + ability.Size.x, worldPosition.y + ability.Size.y);

            cols = Physics2D.OverlapAreaAll(minPosition, maxPosition, 1 << LayerMask.NameToLayer("Unit"));
        }

        // Damage
        for(int ii = 0; ii < cols.Length; ii++)
        {
            Collider2D col = cols[ii];

            // Look for event collider reference
            EventCollider2D refCol = col.GetComponent<EventCollider2D>();

            // Check if it was an ai reference
            if (refCol == null)
                continue;

            // Check if event collider referenced ai controls
            if (!(refCol.Parent is AiControls))
                continue;

            // Extract controls
            AiControls controls = (AiControls)refCol.Parent;

            // Check if controls is already dead, if so skip it
            if (controls.State == AiControls.EState.Dead)
                continue;

            // A target that has its own explode ability is killed directly, so its own explosion
            // can handle its death.
            AbilityControlExplode explode = controls.GetAbility<AbilityControlExplode>();

            // Check if the unit should be killed directly instead of playing a death effect
            bool shouldKill = (explode != null) || Effects.Instance.Has(ability.DeathEffect) == false
                              || controls.DeathEffect == EEffectType.Fire;

            // Skip units whose movement is user controlled
            if (!controls.Controller.isMovementUserControlled)
            {
                if (shouldKill)
                {
                    // Check if the other have a special death animation
                    if (explode != null && explode.ability.UseCustomDeathAnimation)
                    {
                        // An exploding target with a custom death animation is killed with that
                        // animation and its own DeathTime.
                        controls.Kill(ability.ElementType, true, explode.ability.CustomDeathAnimation, 0, controls.DeathTime, 
                            OnRedirectStatistics);
                    }
                    else
                    {
                        controls.Kill( ability.ElementType, true, 0, controls.DeathTime, OnRedirectStatistics);
                    }
                }
                else
                {
                    // The effect-based path attaches the death effect to the target and delays the
                    // kill by the effect's delay time, so the effect plays first.
                    Effect effect = Effects.Instance.Get(ability.DeathEffect);

                    // Prevent fire from auto playing, since it will be set playing later
                    if (ability.DeathEffect == EEffectType.Fire)
                    {
                        effect.SetPlayOnUsage(false);
                    }

                    effect.SetTarget(controls.Controller);

                    float delayTime = Effects.Instance.GetDelayTime(ability.DeathEffect);

                    // Every kill path passes OnRedirectStatistics, so each kill is recorded as an
                    // explosion kill.
                    controls.Kill( ability.ElementType, false,0, delayTime, OnRedirectStatistics);
                }
            }
        }

        // Screen shake
        if(ability.ShouldShakeScreen)
        {
            CameraShake.Instance.ShakeCamera(ability.ShakeModifier, ability.ShakeDuration, ability.ShakeDirection);
        }
    }

    private void OnRedirectStatistics(UnitController controller)
    {
        Game.Instance.Statistics.AddExplosionKill(controller, controller.transform.position);
    }

    public override void Reset()
    {
        base.Reset();

        isTimerEnabled = false;
        timeLeft = ability.Timer;
        isEnabled = ability.IsEnabled;
    }

    private void OnDrawGizmos()
    {
        if (ability == null)
            return;
      
        // Uses the controls' position, while Explode uses this object's own transform.
        Vector2 worldPosition = (Vector2)controls.transform.position + ability.Offset;

        if (ability.Type == Data.AbilityExplode.EffectType.Circle)
        {
            Gizmos.DrawWireSphere(worldPosition, ability.Size.x); 
        }
        else
        {
            // The cube is drawn at Size times 2 because DrawWireCube takes full size and Explode
            // uses half-extents.
            Gizmos.DrawWireCube(worldPosition, new Vector3(ability.Size.x * 2, ability.Size.y * 2));
        }
    }
}
