/*
 * A serialized table of language entries plus the default language; lookups scan the entries in
 * order.
 */
using System;
using UnityEngine;

[Serializable]
public class Languages
{
    [SerializeField]
    private ELanguage _defaultLanguage = ELanguage.English;

    [SerializeField]
    private LanguageInformation[] _entries = new LanguageInformation[0];

    //  public variables

    public ELanguage DefaultLanguage
    {
        get
        {
            return _defaultLanguage;
        }
    }
    public LanguageInformation[] Entries
    {
        get
        {
            return _entries;
        }
    }

    public int Count
    {
        get
        {
            return _entries.Length;
        }
    }

    //  public functions

    public void CheckExistence()
    {
        // Refreshes Exists on every entry by trying to load that entry's file.
        for (int i = 0; i < _entries.Length; i++)
        {
            _entries[i].CheckExistence();
        }
    }

    public bool TryGet(ELanguage language, out LanguageInformation information)
    {
        information = Get(language);

        return information != null;
    }
    /// <summary>
    /// Returns the first entry with a matching language, or null; any later duplicate is never
    /// returned.
    /// </summary>
    public LanguageInformation Get(ELanguage language)
    {
        for (int i = 0; i < Count; i++)
        {
            LanguageInformation li = _entries[i];

            if (li.Language == language)
            {
                return li;
            }
        }

        return null;
    }

    /// <summary>
    /// There is no check beyond the array's own, which throws for an index outside 0 to Count-1.
    /// </summary>
    public LanguageInformation GetAt(int index)
    {
        return _entries[index];
    }

    /// <summary>
    /// Only the entries are replaced; the default language is kept.
    /// </summary>
    public void Clear()
    {
        _entries = new LanguageInformation[0];
    }
}
