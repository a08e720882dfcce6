using System;
using System.Collections.Generic;
using UnityEngine;
using Data;

// One unit stat: a base value and the modifiers applied on top of it, in the order they were added.
[Serializable]
public class Value
{
    #region Variables
    [SerializeField]
    private float _baseValue;

    [SerializeField]
    private List<Modifier> _modifiers = new List<Modifier>();

    public Action<float> onValueChanged;
    #endregion

    #region Constructors
    public Value(float baseValue)
    {
        _baseValue = baseValue;
    }

    public Value(Value other)
    {
        _baseValue = other._baseValue;
        _modifiers = new List<Modifier>(other._modifiers);
    }
    #endregion

    #region Methods
    public float GetValue(bool includeModifiers = true)
    {
        float value = _baseValue;
        if (includeModifiers)
        {
            for (int i = 0; i < _modifiers.Count; i++)
                value = _modifiers[i].Add(value);
        }
        return value;
    }

    public void AddModifier(Modifier modifier)
    {
        _modifiers.Add(modifier);
        Changed();
    }

    public void RemoveModifier(Modifier modifier)
    {
        if (_modifiers.Remove(modifier))
            Changed();
    }

    // full: drop every modifier; otherwise only the temporary (non-permanent) ones
    public void Reset(bool full)
    {
        int removed = _modifiers.RemoveAll(m => full || !m.Permanent);
        if (removed > 0)
            Changed();
    }

    private void Changed()
    {
        if (onValueChanged != null)
            onValueChanged(GetValue(true));
    }
    #endregion
}
