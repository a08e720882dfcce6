/*
 * Keeps equipped items in add order, each wrapped in a PowerSlot, and passes update and fixed
 * update ticks on to the items.
 */
using System.Collections.Generic;
using UnityEngine;

// The equipment slots of a unit (UnitController.Slots): holds the equipped items and runs them each frame.
public class SlotController : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private List<PowerSlot> _slots = new List<PowerSlot>();
    #endregion

    #region Properties
    public int Count { get { return _slots.Count; } }
    #endregion

    #region Methods
    public PowerSlot GetAt(int index)
    {
        // An index out of range throws, as the List indexer does.
        return _slots[index];
    }

    public EquipmentItem Get(EEquipmentType type)
    {
        for (int i = 0; i < _slots.Count; i++)
        {
            // The first slot of the type wins, in add order. The result is null when none matches.
            if (_slots[i].Item.Type == type)
                return _slots[i].Item;
        }
        return null;
    }

    public void Add(EquipmentItem item)
    {
        _slots.Add(new PowerSlot(item));
    }

    public void DoUpdate(float dt)
    {
        for (int i = 0; i < _slots.Count; i++)
            _slots[i].Item.DoUpdate(dt);
    }

    public void DoFixedUpdate(float dt)
    {
        for (int i = 0; i < _slots.Count; i++)
            _slots[i].Item.DoFixedUpdate(dt);
    }
    #endregion
}
