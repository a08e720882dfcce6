using System;
using UnityEngine;

// One equipped item of a unit; a hit made with the unit's weapon runs the item's ability controls.
[Serializable]
public class PowerSlot
{
    #region Variables
    [SerializeField]
    private EquipmentItem _item;

    [SerializeField]
    private EquipmentAbilityControl[] _abilities = new EquipmentAbilityControl[0];
    #endregion

    #region Properties
    public EquipmentItem Item { get { return _item; } }
    #endregion

    public PowerSlot(EquipmentItem item)
    {
        _item = item;
        _abilities = item.gameObject.GetComponents<EquipmentAbilityControl>();
    }

    #region Methods
    public void OnUnitHit(UnitController unit)
    {
        for (int i = 0; i < _abilities.Length; i++)
            _abilities[i].OnUnitHit(unit);
    }
    #endregion
}
