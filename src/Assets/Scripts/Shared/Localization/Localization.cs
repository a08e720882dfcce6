/*
 * Gives static access to localized strings. Load reads the Languages table, checks which language
 * files exist, and selects the saved, system or default language. SetLanguage loads that
 * language's file, saves the choice to Prefs and notifies listeners; TryGet then reads strings
 * from it, in upper case when the language's AllCaps flag is set.
 */
using System;
using UnityEngine;
using System.Collections;

public static class Localization
{
    //  public variables

    public static Languages Languages
    {
        get
        {
            return _languages;
        }
    }
    public static ELanguage DefaultLanguage
    {
        get
        {
            return _languages != null ? _languages.DefaultLanguage : ELanguage.English;
        }
    }

    public static ELanguage CurrentLanguage
    {
        get;
        private set;
    }
    public static bool IsCurrentLanguageAllCaps
    {
        get
        {
            return currentInformation != null && currentInformation.AllCaps;
        }
    }

    //  private variables

    private static Languages _languages = new Languages();

    private static OnLanguageUpdated onLanguageUpdated = null;

    private static Language language = null;
    private static LanguageInformation currentInformation = null;

    //  constructor

    static Localization()
    {
		// Loads on first use unless the loaded scene is named "Start"; in that case Load is left
		// to an explicit call.
		if (!Application.loadedLevelName.Equals("Start"))
		{
			Load();
		}
    }

    //  public functions

    public static void Load()
    {
        _languages = DataStorage.LoadFile<Languages>();

        if (_languages == null) _languages = new Languages();
        _languages.CheckExistence();

        ELanguage preferredLanguage = Prefs.GetLanguage();

        if (preferredLanguage == ELanguage.Unknown)
        {
            // With no saved preference, the system language's numeric value is cast straight to
            // ELanguage.
            preferredLanguage = (ELanguage)(byte)Application.systemLanguage;
        }

        // is it first time the game was launched on this device, pick system language
        if (!SetLanguage(preferredLanguage))
        {
            // otherwise, fall back to the default language
            SetLanguage(DefaultLanguage);
        }
    }

    public static void AddListener(OnLanguageUpdated onUpdated)
    {
        // A new listener runs once right away, as well as on every later change.
        onLanguageUpdated += onUpdated;
        onUpdated();
    }
    public static void RemoveListener(OnLanguageUpdated onUpdated)
    {
        onLanguageUpdated -= onUpdated;
    }

    /// <summary>
    /// Fails and leaves the current language untouched when the entry is missing, not marked Use,
    /// not found by CheckExistence, or its file won't load.
    /// </summary>
    public static bool SetLanguage(ELanguage systemLanguage)
    {
        LanguageInformation newInformation;
        if (_languages == null || !_languages.TryGet(systemLanguage, out newInformation)) return false;

        if (!newInformation.Use || !newInformation.Exists) return false;

        Language newLanguage = DataStorage.LoadFile<Language>("Language/" + systemLanguage.ToString());
        if (newLanguage == null) return false;

        language = newLanguage;
        currentInformation = newInformation;

        CurrentLanguage = systemLanguage;

        if (Prefs.GetLanguage() != CurrentLanguage)
        {
            Prefs.SetLanguage(CurrentLanguage);
        }

        if (onLanguageUpdated != null) onLanguageUpdated();

        return true;
    }

    public static LanguageInformation[] GetUsableLanguages()
    {
        ArrayList array = new ArrayList();

        if (_languages != null)
        {
            for (int i = 0; i < _languages.Count; i++)
            {
                LanguageInformation li = _languages.GetAt(i);

                if (li.Use && li.Exists)
                {
                    array.Add(li);
                }
            }
        }

        return (LanguageInformation[])array.ToArray(typeof(LanguageInformation));
    }

    /// <summary>
    /// Steps down through the values from 43 to 0, wrapping around and passing over 42, until
    /// SetLanguage succeeds; if it returns to the current value, the language stays unchanged.
    /// </summary>
    public static void SetPreviousLanguage()
    {
        int lang = (byte)CurrentLanguage;
        int newLang = lang - 1;
        if (newLang < 0) newLang = 43;

        while (newLang != lang && !SetLanguage((ELanguage)newLang))
        {
            newLang--;
            if (newLang < 0) newLang = 43;
            if (newLang == 42) newLang--;
        }
    }

    /// <summary>
    /// The same search upward, modulo 44; e.g. from 40 it tries 41, 43, 0, 1 and so on.
    /// </summary>
    public static void SetNextLanguage()
    {
        int lang = (byte)CurrentLanguage;
        int newLang = (lang + 1) % 44;

        while (newLang != lang && !SetLanguage((ELanguage)newLang))
        {
            newLang = (newLang + 1) % 44;
            if (newLang == 42) newLang++;
        }
    }

	public static bool TryGet(string key, out string value)
	{
		return TryGet(key, out value, string.Empty);
	}
    /// <summary>
    /// Returns whether the key was found, but value is always set: on a miss it gets the
    /// defaultValue, which is also upper-cased under AllCaps.
    /// </summary>
    public static bool TryGet(string key, out string value, string defaultValue)
    {
        LVString str = null;

        if (language != null && language.TryGet(key, out str))
        {
            value = str.Value;
        }
        else
        {
            value = defaultValue;
        }

        if (currentInformation != null && currentInformation.AllCaps)
        {
            value = value.ToUpper();
        }

		return str != null;
    }
	/// <summary>
	/// Reads the requested language's file directly without switching language. On a miss, the
	/// value comes from the current language, but the result stays false.
	/// </summary>
	public static bool TryGetInLanguage(string key, out string value, ELanguage language)
	{
		LVString str = null;

		Language newLanguage = DataStorage.LoadFile<Language>("Language/" + language.ToString());
		if (newLanguage != null && newLanguage.TryGet(key, out str))
		{
			value = str.Value;
		}
		else
		{
			TryGet(key, out value);
		}

		return str != null;
	}

    //  delegators

    public delegate void OnLanguageUpdated();
}
