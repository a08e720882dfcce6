/*
 * On contact, resets a list of the unit's stats, either at once or after a wait in game time.
 * OnlyOnce disables the ability after its first use, and the check always returns false. Reset
 * stops any pending timed reset.
 */
using System.Collections;
using UnityEngine;

public class AbilityControlReset : AbilityControl
{
    [SerializeField]
    private Data.AbilityReset ability;
    
    private bool isTimedRunning;
    
    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityReset)ability;
    }

    public override bool DoCheckObject(Object obj, Collider2D otherCollider, Collider2D myCollider)
    {
        // Check if ability is running
        if(ability.IsEnabled && isEnabled)
        {
            // Disable ability if it is only allowed to run once.
            isEnabled = !ability.OnlyOnce;

            // Check if ability is reverting after a certain amount of seconds.
            if (ability.IsTimedEnabled)
            {
                // Only one timed reset runs at a time; contacts while it is pending neither
                // restart nor extend the wait.
                if(!isTimedRunning)
                    StartCoroutine(DoTimed());
            }
            else
            {
                ResetValues();
            }
        }
        
        return false;
    }

    private IEnumerator DoTimed()
    {
        isTimedRunning = true;

        // Waits ability.Time seconds of game time before resetting the stats.
        yield return StartCoroutine(WaitForSecondsGameTime.Go(ability.Time));

        ResetValues();

        isTimedRunning = false;
    }

    private void ResetValues()
    {
        for (int i = 0; i < ability.Stats.Length; i++)
        {
            Value stat = controls.Controller.Stats.Get(ability.Stats[i]);
            stat.Reset(false);
        }
    }

    public override void Reset()
    {
        base.Reset();

        // Stop all timers and reset
        StopAllCoroutines();
        
        isTimedRunning = false;
        isEnabled = ability.IsEnabled;
    }
}
