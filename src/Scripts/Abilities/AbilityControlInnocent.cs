/*
 * Reports to the game when a unit marked as innocent dies, as long as the ability is enabled at
 * that moment.
 */
using System.Collections;
using UnityEngine;

public class AbilityControlInnocent : AbilityControl
{
    [SerializeField]
    private Data.AbilityInnocent ability;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityInnocent)ability;
    }

    public override void DoDeath()
    {
        base.DoDeath();

        if(isEnabled)
        {
            Game.Instance.KilledInnocent();
        }
    }

    public override void Reset()
    {
        base.Reset();

        isEnabled = ability.IsEnabled;
    }
}
