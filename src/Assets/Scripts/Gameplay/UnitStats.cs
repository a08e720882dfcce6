/*
 * Stores stats in an array indexed by the EUnitStat integer value and sized to the largest value
 * plus one. A lookup is a single index, and a stat outside the array reads as null or zero.
 */
using System;
using UnityEngine;

// The stats of a unit, one Value per EUnitStat, based on the unit's BaseStats (Configuration's base stats fill the rest).
[Serializable]
public class UnitStats
{
    #region Variables
    [SerializeField]
    private Value[] _values = new Value[0];
    #endregion

    #region Constructors
    public UnitStats()
    {
    }

    public UnitStats(Data.BaseStats baseStats)
    {
        int count = 0;
        // With stat values 0, 1, 2 and 5, count becomes 6, and indices 3 and 4 also get a Value.
        foreach (EUnitStat stat in Enum.GetValues(typeof(EUnitStat)))
            count = Mathf.Max(count, (int)stat + 1);

        _values = new Value[count];
        for (int i = 0; i < count; i++)
            _values[i] = new Value(baseStats.GetValue(i));
    }

    public UnitStats(UnitStats other)
    {
        _values = new Value[other._values.Length];
        // Each Value is copied with its own modifier list but without its change handlers.
        for (int i = 0; i < _values.Length; i++)
            _values[i] = new Value(other._values[i]);
    }
    #endregion

    #region Methods
    public Value Get(EUnitStat stat)
    {
        int index = (int)stat;
        // The parameterless constructor leaves the array empty, so every stat then reads null here
        // and 0 from GetValue.
        return (index >= 0 && index < _values.Length) ? _values[index] : null;
    }

    public float GetValue(EUnitStat stat, bool includeModifiers = true)
    {
        Value value = Get(stat);
        return value != null ? value.GetValue(includeModifiers) : 0f;
    }

    public void AddEvent(EUnitStat stat, Action<float> handler)
    {
        Value value = Get(stat);
        if (value != null)
            value.onValueChanged += handler;
    }

    public void RemoveEvent(EUnitStat stat, Action<float> handler)
    {
        Value value = Get(stat);
        if (value != null)
            value.onValueChanged -= handler;
    }

    public void Reset(bool full)
    {
        // Reset(false) keeps permanent modifiers and Reset(true) clears all of them. Each Value
        // that lost a modifier notifies its handlers.
        for (int i = 0; i < _values.Length; i++)
            _values[i].Reset(full);
    }
    #endregion
}
