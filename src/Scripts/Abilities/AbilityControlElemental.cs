/*
 * Lets a unit accept or reject weapon hits by element. Setup casts the data and preloads the
 * configured effect when it is not None and not yet loaded. DoCheckObject compares the weapon's
 * elements with the ability, and the immune flag flips the result.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlElemental : AbilityControl
{
    [SerializeField] private Data.AbilityElemental ability;

    public EElementType ElementType
    {
        get{ return ability.ElementType; }
    }

    public EEffectType Effect
    {
        get { return ability.Effect; }
    }

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityElemental)ability;

        // Preload the effect if it isn't loaded yet
        if(this.ability.Effect != EEffectType.None && !Effects.Instance.Has(this.ability.Effect))
        {
            yield return StartCoroutine(Effects.Instance.Preload(this.ability.Effect));
        }
    }

    public override bool DoCheckObject(Object obj, Collider2D otherCollider, Collider2D myCollider)
    {
        // obj must be an EIWeapon; the cast throws on any other type.
        EIWeapon weapon = (EIWeapon)obj;

        bool hasElementType = false;

        // A disabled ability always returns false, whatever the elements are.
        if(isEnabled)
        {
            // With IsImmune the result is true when the weapon's elements match; without it the
            // result is true only when they don't match.
            if(ability.IsImmune)
            {
                hasElementType = ability.HasValue(weapon.Elements); 
            }
            else
            {
                hasElementType = !ability.HasValue(weapon.Elements);
            }
        }

        return hasElementType;
    }

    public override void Reset()
    {
        base.Reset();

        isEnabled = ability.IsEnabled;
    }
}
