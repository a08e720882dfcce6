/*
 * Gives a unit a one-time speed boost the first time it is checked against an object while
 * enabled, and always reports no block.
 */
using System.Collections;

public class AbilityControlRunner : AbilityControl
{
    [UnityEngine.SerializeField]
    private Data.AbilityRunner ability;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityRunner)ability;
    }

    public override bool DoCheckObject(UnityEngine.Object obj, UnityEngine.Collider2D otherCollider, UnityEngine.Collider2D myCollider)
    {
        if (ability.IsEnabled && isEnabled)
        {
            // Modify speed
            Value stat = controls.Controller.Stats.Get(EUnitStat.Movement);
            
            // Disable from doing this again
            isEnabled = false;

            // Add movement speed modifier
            if (stat != null)
            {
                // Each trigger adds a new modifier with SpeedMultiplier of type ModifierType;
                // Reset re-enables the ability but does not remove the modifier.
                stat.AddModifier(new Data.Modifier(ability.ModifierType, ability.SpeedMultiplier, false));
            }
        }

        return false;
    }

    public override void Reset()
    {
        base.Reset();

        isEnabled = ability.IsEnabled;
    }
}
