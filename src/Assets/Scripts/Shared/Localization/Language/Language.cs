/*
 * One language's serialized table of localized values, looked up by key.
 */
using System;
using UnityEngine;

[Serializable]
public class Language
{
    [Header("Key")]

    [SerializeField]
    private ELanguage _key = ELanguage.Unknown;

    [Header("Values")]

    [SerializeField]
    private LanguageValue[] _values = new LanguageValue[0];

	public ELanguage Key
	{
		get
		{
			return _key;
		}
	}
	public LanguageValue[] Values
	{
		get
		{
			return _values;
		}
	}

	public int Count
	{
		get
		{
			return _values.Length;
		}
	}

	/// <summary>
	/// Stops at the first value with a matching key; if that value isn't a T, returns false without
	/// checking later duplicates.
	/// </summary>
	public bool TryGet<T>(string key, out T t) where T : LanguageValue
	{
		LanguageValue lv = null;
		for (int i = 0; i < _values.Length; i++)
		{
			lv = _values[i];
			if (lv.Key.Equals(key))
			{
				t = lv as T;
				return t != null;
			}
		}

		t = null;
		return false;
	}
}
