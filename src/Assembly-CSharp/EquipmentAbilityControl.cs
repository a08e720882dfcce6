/*
 * Base component for an ability that belongs to an equipment item. Setup stores the item and its
 * ability data and yields once. The equip, re-equip, unit-hit and reset hooks are empty defaults
 * for subclasses.
 */
using System.Collections;
using UnityEngine;

public class EquipmentAbilityControl : MonoBehaviour
{
    [SerializeField]
    protected Data.EquipmentAbility ability;

    [SerializeField]
    protected EquipmentItem equipment;

    public virtual IEnumerator Setup(EquipmentItem equipment, Data.EquipmentAbility ability)
    {
        this.equipment = equipment;
        this.ability = ability;

        yield return null;
    }

    public virtual IEnumerator PostSetup()
    {
        yield return null;
    }

    public virtual void Equip(UnitController controller)
    {
        
    }

    public virtual void Reequip()
    {
        
    }

    public virtual void OnUnitHit(UnitController controller)
    {
        
    }

    public virtual void Reset()
    {
        
    }
}
