/*
 * A string localized value; SetValue replaces the text stored under the inherited key.
 */
using System;
using UnityEngine;

[Serializable]
public class LVString : LanguageValue
{
    [SerializeField]
    protected string _value;

    public string Value
    {
        get
        {
            return _value;
        }
    }

    public void SetValue(string value)
    {
        _value = value;
    }
}
