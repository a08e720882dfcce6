/*
 * Makes a unit alternate between a walking phase, where hits are reported as blocked, and a
 * stopped phase, where they are not. DoUpdate runs the phase timer, stops or resumes movement and
 * plays the optional animations. The timer freezes while the unit's bashable ability reports it as
 * bashed. DoCheckObject can also send throwable weapons back to the thrower during the walking
 * phase.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlInvulnerable : AbilityControl
{
    [SerializeField] private Data.AbilityInvulnerable ability;

    [SerializeField] private AbilityControlBashable bashable;

    [SerializeField]
    private float currentTime;

    [SerializeField]
    private bool isWalking = true;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityInvulnerable)ability;
    }

    public override bool DoPostCheckObject(UnityEngine.Object obj, bool value)
    {
        base.DoPostCheckObject(obj, value);

        // The bashable reference is fetched again after every check, so DoUpdate sees whichever
        // bashable ability the controls hold at that time.
        bashable = controls.GetAbility<AbilityControlBashable>();

        return value;
    }

    public override bool DoCheckObject(UnityEngine.Object obj, Collider2D otherCollider, Collider2D myCollider)
    {
        // True only while walking and enabled, so the stopped phase lets hits through.
        bool value = isWalking && isEnabled;

        if (ability.IsReturnWeaponEnabled && value && obj is EIThrowableWeapon)
        {
            ((EIThrowableWeapon)obj).ReturnToSender();
        }

        return value;
    }

    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        if (!isEnabled)
            return;

        if(bashable != null)
        {
            // While bashed, the phase timer does not advance, so the pause adds to the current
            // phase.
            if(bashable.IsBashed)
            {
                return;
            }
        }

        if (ability.IsBehaviourEnabled)
        {
            currentTime += dt;

            if (isWalking)
            {
                // With EnabledTime 3 and DisabledTime 1, the unit walks a bit over 3 s and then
                // stands a bit over 1 s. Resetting to 0 drops any overshoot.
                if (currentTime > ability.EnabledTime)
                {
                    isWalking = false;
                    currentTime = 0;

                    controls.SetMovementDirection(Vector2.zero);

                    // If the animation is missing, just skip
                    if (!string.IsNullOrEmpty(ability.DisableAnimation))
                    {
                        // The disable animation is played with DisabledTime as its second
                        // argument.
                        controls.Controller.Animator.Play(ability.DisableAnimation, ability.DisabledTime);
                    }
                }
            }
            else
            {
                if (currentTime > ability.DisabledTime)
                {
                    isWalking = true;
                    currentTime = 0;

                    // Resumes the move direction the controls started with, not the direction
                    // before the stop.
                    controls.SetMovementDirection(controls.InitialMoveDirection);

                    // Play animation if set
                    if (!string.IsNullOrEmpty(ability.EnableAnimation))
                    {
                        controls.Controller.Animator.Play(ability.EnableAnimation);
                    }
                }
            }
        }
    }

    public override void Reset()
    {
        base.Reset();

        isWalking = true;
        currentTime = 0;
        isEnabled = ability.IsEnabled;
    }
}
