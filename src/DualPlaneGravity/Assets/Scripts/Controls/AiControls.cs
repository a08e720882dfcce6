/*
 * Controls for AI units: tracks the lifecycle state (Spawning, Alive, Dead), reacts to weapon and
 * level triggers, applies damage and runs the death and pool-return sequence. Setup copies death
 * settings from a ControlBehaviourAi and preloads the death effect. PostSetup subscribes to every
 * collider's trigger event. A weapon hit lets abilities block it, subtracts damage as a life
 * modifier and calls Kill when life reaches 0 or less. Kill marks the unit Dead, runs ability
 * death handlers, records statistics, plays the death animation and sound, and returns the
 * controller to the pool now or after a delay. OnPostPoolUsed and Reset restore defaults for
 * reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AiControls : Controls
{
    [Header("Behaviour")]
    [SerializeField] protected EState _state;

    [Header("Statistics")]
    [SerializeField] public bool useStatistics = true;

    [Header("Death")]
    [SerializeField] private float deathTime = 2f;
    [SerializeField] private string deathAnimation = "Death";
    [SerializeField] private Vector2 deathMovementDirection = Vector2.zero;

    [Header("Death Effect")]
    [SerializeField] private EEffectType _deathEffect;
    /// <summary>
    /// True plays the death effect after the return delay, false plays it before.
    /// </summary>
    [SerializeField] private bool deathPost = true;
    [SerializeField] private Vector3 deathOffset = Vector3.zero;
    [SerializeField] private float deathDelay = 0f;
    [SerializeField] private bool useDeathScaling = false;
    [SerializeField] private float deathScalingDelay = 0f;
    [SerializeField] private float deathScalingSpeed = 1f;
	[SerializeField] private float _deathScale = 1f;

    [Header("Collider")]
    public bool useCollisionEvents = true;

    [Header("Powers")]
    [SerializeField] private bool _isAffectedByPower;

    public Action<AiControls, EState> onStateChanged;
    public Action<bool> onAffectedByPowerChanged;

	public EState State
    {
        get
        {
            return this._state;
        }
    }

    public float DeathTime
    {
        get
        {
            return this.deathTime;
        }
    }

    public EEffectType DeathEffect
    {
        get
        {
            return this._deathEffect;
        }
    }

    public float DeathScale
    {
        get 
        {
            return _deathScale;
        }
    }

    public bool IsAffectedByPower
    {
        get
        {
            return this._isAffectedByPower;
        }
    }

    public enum EState:byte
    {
        Spawning = 0,
        Alive = 1,
        Dead = 2
    }

    /// <summary>
    /// Base setup finishes first. Behaviours that are not ControlBehaviourAi leave the inspector
    /// values in place.
    /// </summary>
    public override IEnumerator Setup(UnitController controller, Data.ControlBehaviour behaviour)
    {
        yield return this.StartCoroutine(base.Setup(controller, behaviour));
        Data.ControlBehaviourAi aiBehaviour = behaviour as Data.ControlBehaviourAi;
        if(aiBehaviour != null)
        {
            this.useStatistics = aiBehaviour.UseStatistics;

            this.deathMovementDirection = aiBehaviour.DeathMovementDirection;
            this.deathTime = aiBehaviour.DeathTime;

            this._deathEffect = aiBehaviour.EffectType;
            this.deathPost = aiBehaviour.EffectPostDeath;
            this.deathOffset = aiBehaviour.EffectOffset;
			_deathScale = aiBehaviour.EffectScale;
            this.deathDelay = aiBehaviour.EffectDelay;
            this.useDeathScaling = aiBehaviour.UseEffectScaling;
            this.deathScalingDelay = aiBehaviour.EffectScalingDelay;
            this.deathScalingSpeed = aiBehaviour.EffectScalingSpeed;

            // Preloaded here so DoDeathEffect can get the effect at death time.
            if(aiBehaviour.EffectType != EEffectType.None)
                yield return this.StartCoroutine(Effects.Instance.Preload(this._deathEffect));
        }
    }

    public override void PostSetup()
    {
        base.PostSetup();

        for (int i = 0; i < this.colliders.Length; i++)
        {
            this.colliders[i].onTriggerEnter += this.OnTriggerEntered;
        }
    }

    public void ForceTriggerEntered(Collider2D other)
    {
        // Uses the first Collider2D in the children as this unit's collider.
        this.OnTriggerEntered(this.GetComponentInChildren<Collider2D>(), other);
    }

    private void OnTriggerEntered(Collider2D myCollider, Collider2D other)
    {
        // When off, every trigger is ignored, level triggers included.
        if (!this.useCollisionEvents)
            return;

        EIWeapon weapon;
        if(this.TryGetWeapon(other, out weapon))
        {
            // Damage is applied only while movement is not user-controlled. The attacker's power
            // slots are notified either way.
            if(!this.Controller.isMovementUserControlled)
                this.HandleWeapon(myCollider, other, weapon);

            UnitController weaponController = weapon.Controller;
            if(weaponController != null)
            {
                for (int i = 0; i < weaponController.Slots.Count; i++)
                {
                    PowerSlot slot = weaponController.Slots.GetAt(i);
                    slot.OnUnitHit(this.Controller);
                }
            }
        }
        else if (other.tag.Equals("LevelTrigger"))
        {
            switch (other.name)
            {
                case "StartTrigger":
                    this.SetState(EState.Alive);
                    this.Controller.isMovementUserControlled = false;
                    this.Controller.Animator.Enable();
                    this.Controller.Animator.Play("WalkCycle");
                    // The walk cycle's time is set from the session clock instead of starting at
                    // 0.
                    float statisticsGameTime = (float)MonoSingleton<Game>.Instance.Statistics.UnscaledSessionTime;
                    this.Controller.Animator.SetTime(statisticsGameTime);
                    break;
                case "FlowerTrigger":
                    // Only units in the Alive state count as entering the flowers.
                    if (this.State == EState.Alive)
                        Game.Instance.UnitEnteredFlowers();
                    break;
                case "EndTrigger":
                    Pool.Return(this.Controller);
                    break;
                case "LateStartTrigger":
                    for (int i = 0; i < this.Abilities.Length; i++)
                    {
                        this.Abilities[i].DoLateStart();
                    }
                    break;
            }
        }
    }

    public override void DoFixedUpdate(Rigidbody2D rigidbody, float dt)
    {
        base.DoFixedUpdate(rigidbody, dt);

        // Spawning units slide left at the configured speed; for example, speed 2 and dt 0.02 move
        // 0.04 units per step.
        if(this._state == EState.Spawning)
        {
            float speed = DataStorage.Configuration.SpawnMovementSpeed;
            rigidbody.MovePosition(rigidbody.position + new Vector2(-speed * dt, 0f));
        }
    }

    public void HandleWeapon(Collider2D myCollider, Collider2D other, EIWeapon weapon)
    {
        bool blockAttack = false;

        // The first loop stops at the first ability that blocks. The second lets every ability in
        // turn overrule that result.
        if(weapon.AllowUnitAbilities)
        {
            for (int i = 0; i < this.Abilities.Length; i++)
            {                   
                AbilityControl ability = this.Abilities[i];
                if (ability.DoCheckObject(weapon, other, myCollider))
                {
                    blockAttack = true;
                    break;
                }
            }

            for (int i = 0; i < this.Abilities.Length; i++)
            {
                AbilityControl ability = this.Abilities[i];
                blockAttack = ability.DoPostCheckObject(weapon, blockAttack);
            }
        }

        // The distance is cleared even when the attack is blocked, so the next hit measures from
        // this one.
        float distanceSinceLastHit = weapon.distanceSinceLastHit;
        weapon.distanceSinceLastHit = 0;

        if (blockAttack)
            return;

        Value life = this.Controller.Stats.Get(EUnitStat.Life);
        // Damage goes in as a negative addition modifier; life 3 hit for 1 reads 2.
        Data.Modifier dmgModifier = new Data.Modifier(Data.Modifier.ModType.Addition, -weapon.Damage, false);
        life.AddModifier(dmgModifier);

        if (life.GetValue(true) <= 0)
        {
            float effectDelay = 0f;
            Effect deathEffect;
            // An element death supplies its own effect and delay. Otherwise deathTime is the
            // delay, and the unit's own death behaviour runs because noElementDeath becomes
            // useDeathBehaviour.
            bool noElementDeath = !weapon.TryGetElementDeath(this, out deathEffect, out effectDelay);

            if(noElementDeath)
            {
                effectDelay = this.deathTime;
            }
            else
                deathEffect.SetTarget(this.Controller, this.deathOffset, this._deathScale, effectDelay);

            this.Kill(weapon.Elements, noElementDeath, distanceSinceLastHit, effectDelay, weapon.onRedirectStatistics);
        }
    }

    /// <summary>
    /// Uses the unit's own death behaviour with deathTime as the delay.
    /// </summary>
    public void Kill(EElementType elementType, float travelDistance = 0f)
    {
        this.Kill(elementType, true, travelDistance, this.deathTime);
    }

    public void Kill(EElementType elementType, bool useDeathBehaviour, float travelDistance = 0f, float delay = 0f, GameSessionStatistics.OnRedirectStatistics redirectStatistics = null)
    {
        this.Kill(elementType, useDeathBehaviour, this.deathAnimation, travelDistance, delay, redirectStatistics);
    }

    public void Kill(EElementType elementType, bool useDeathBehaviour, string deathAnimation, float travelDistance = 0f, float delay = 0f, GameSessionStatistics.OnRedirectStatistics redirectStatistics = null)
    {
        this.SetMovementDirection(this.deathMovementDirection);
        // Dead is set before abilities run, and TryGetWeapon ignores every later hit once Dead.
        this.SetState(EState.Dead);

        if(useDeathBehaviour)
            for (int i = 0; i < this.Abilities.Length; i++)
            {
                AbilityControl control = this.Abilities[i];
                control.DoDeath();
            }

        // Every ability is disabled, whether or not death behaviour ran.
        for (int i = 0; i < this.Abilities.Length; i++)
        {
            AbilityControl ability = this.Abilities[i];
            ability.isEnabled = false;
        }
        
        if(this.useStatistics)
            MonoSingleton<Game>.Instance.Statistics.AddKill(this.Controller, elementType, travelDistance, this.transform.position, redirectStatistics);

        if(useDeathBehaviour)
        {
            if(this.Controller.Animator.HasClip(deathAnimation))
                this.Controller.Animator.Play(deathAnimation);
            if(this.AudioController != null)
                this.AudioController.Play(EAudioClip.Kill);
        }

        // Drops happen only for the unit's own death behaviour and only while it is not affected
        // by a power.
        bool allowDrop = !_isAffectedByPower && useDeathBehaviour;

        // The return is immediate only with no delay and no death behaviour; every other case
        // waits in the coroutine.
        if (delay == 0f && !useDeathBehaviour)
            Pool.Return(this.Controller);
        else
            this.StartCoroutine(this.DoReturnToPool(delay, useDeathBehaviour, allowDrop));
    }

    private void Drop()
    {
        for (int i = 0; i < this.Abilities.Length; i++)
        {
            AbilityControl control = this.Abilities[i];
            control.Drop();
        }
    }

    protected bool TryGetWeapon(Collider2D other, out EIWeapon weapon)
    {
        weapon = null;

        if(this._state == EState.Dead || !other.tag.Equals("Weapon"))
            return false;

        weapon = other.GetComponent<EIWeapon>();
        if(weapon == null)
            weapon = other.transform.parent.GetComponent<EIWeapon>();

        return weapon != null;
    }

    private IEnumerator DoReturnToPool(float seconds, bool useDeathBehaviour, bool allowDrop)
    {
        // Order: the effect plays before the wait when deathPost is false, or after it when true.
        // Drops and the pool return follow.
        if(useDeathBehaviour && !deathPost && this._deathEffect != EEffectType.None)
            yield return this.StartCoroutine(this.DoDeathEffect());

        // Waits in game time rather than real time.
        yield return this.StartCoroutine(WaitForSecondsGameTime.Go(seconds));

        if(useDeathBehaviour && deathPost && this._deathEffect != EEffectType.None)
            yield return this.StartCoroutine(this.DoDeathEffect());

        if (allowDrop)
        {
            this.Drop();
        }

        Pool.Return(this.Controller);

        yield return null;
    }

    private IEnumerator DoDeathEffect()
    {
        Effect effect = Effects.Instance.Get(this._deathEffect);
        effect.SetTarget(this.Controller, this.deathOffset, this._deathScale, this.deathDelay);

        if(useDeathScaling)
        {
            yield return this.StartCoroutine(WaitForSecondsGameTime.Go(this.deathScalingDelay));

            float time = 0f;
            while (time < 1f)
            {
                // Example: TimeScale 1, deltaTime 0.02 and speed 1 shrink the animator from 1 to 0
                // over 50 frames.
                time += GameTime.TimeScale * Time.deltaTime * this.deathScalingSpeed;

                float scale = 1f - time;
                this.Controller.Animator.transform.localScale = new Vector3(scale, scale, scale);
                yield return null;
            }
        }


        yield return null;
    }


    public void SetAffectedByPower(bool affected)
    {
        // No event is raised when the value is unchanged.
        if(affected == _isAffectedByPower)
            return;

        _isAffectedByPower = affected;
        if(onAffectedByPowerChanged != null)
            onAffectedByPowerChanged(_isAffectedByPower);
    }

    public void SetState(EState state)
    {
        // Setting the same state again raises no event.
        if(this._state == state)
            return;

        this._state = state;

        if(this.onStateChanged != null)
            this.onStateChanged(this, state);
    }

    public override void OnPostPoolUsed()
    {
        base.OnPostPoolUsed();

        // Restores a reused unit: white tint and the default clip, with the animator disabled and
        // stopped. Movement stays user-controlled until a StartTrigger.
        this.Controller.Animator.SetColor(Color.white);
        this.Controller.Animator.PlayDefault();
        this.Controller.Animator.Disable();
        this.Controller.Animator.Stop();
        this.Controller.isMovementUserControlled = true;

        this.SetAffectedByPower(false);
    }

    public override void Reset()
    {
        base.Reset();

        this.useCollisionEvents = true;
        this.SetAffectedByPower(false);
        // Back to Spawning, so DoFixedUpdate slides the unit left again. Stopping the coroutines
        // cancels any pending pool return or death scaling.
        this.SetState(EState.Spawning);
        this.Controller.Animator.transform.localScale = Vector3.one;
        this.StopAllCoroutines();
    }

    private void OnDrawGizmosSelected()
    {
        if(this._deathEffect != EEffectType.None)
        {
            Gizmos.color = Color.red;
            // Marks where the death effect will be placed, using deathOffset.
            Gizmos.DrawCube(this.transform.position + this.deathOffset, new Vector3(0.2f, 0.2f, 0.2f));
        }
    }
}
