/*
 * Makes a unit cycle between a flight phase and a ground phase. While flying it starts moving
 * after FlightMovementDelay, then stops and plays the ground animation once FlightTime has passed.
 * Once GroundTime has passed it plays the flight animation and flies again. Reset picks the
 * starting phase from IsInitiallyGrounded.
 */
using System.Collections;

public class AbilityControlRocket : AbilityControl
{
    [UnityEngine.SerializeField]
    private Data.AbilityRocket ability;

    private float time;

    private bool isMoving;
    private bool isFlying = true;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityRocket)ability;
    }

    public override void DoStart()
    {
        base.DoStart();
    }

    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        if (!isEnabled)
            return;

        time += dt;

        // Check if in flight
        if (isFlying)
        {
            // Check if flight time is up
            if (ability.FlightTime < time)
            {
                controls.SetMovementDirection(UnityEngine.Vector2.zero);

                if (!string.IsNullOrEmpty(ability.GroundAnimation))
                {
                    controls.Controller.Animator.Play(ability.GroundAnimation, ability.GroundTime);
                }

                time = time - ability.FlightTime;
                isFlying = isMoving = false;
            }
            else
            {
                // Check if enough time has passed to be allowed to fly.
                if (!isMoving && time > ability.FlightMovementDelay)
                {
                    controls.SetMovementDirection(controls.InitialMoveDirection);
                    isMoving = true;
                }
            }
        }
        else
        {
            // Check if grounded time is up
            if (ability.GroundTime < time)
            {
                if (!string.IsNullOrEmpty(ability.FlightAnimation))
                {
                    controls.Controller.Animator.Play(ability.FlightAnimation, ability.FlightTime);
                }

                time = ability.GroundTime - time;
                isFlying = true;
                isMoving = false;
            }
        }
    }

    public override void Reset()
    {
        base.Reset();

        // Resetting time to 0 restarts the current phase from its beginning.
        isFlying = !ability.IsInitiallyGrounded;
        time = 0;
        isEnabled = ability.IsEnabled;
    }
}
