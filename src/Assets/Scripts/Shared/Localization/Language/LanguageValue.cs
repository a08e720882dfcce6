/*
 * Base for localized values; it holds only the lookup key, which is empty by default.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class LanguageValue
{
    [SerializeField]
    protected string _key = string.Empty;

    public string Key
    {
        get
        {
            return _key;
        }
    }
}
