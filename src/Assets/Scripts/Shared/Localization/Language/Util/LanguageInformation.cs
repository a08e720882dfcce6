/*
 * Settings for one language: whether it is offered, whether its text is shown in capitals, and a
 * custom name; Exists records whether its file loaded.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageInformation
{
    [SerializeField]
    private bool _use;

    [SerializeField]
    private bool _allCaps;

    [Header("Usage")]
    [SerializeField]
    private ELanguage _language = ELanguage.Unknown;

    [Header("Name")]
    [SerializeField]
    private string _customName = string.Empty;

	public ELanguage Language
	{
		get
		{
			return _language;
		}
	}
    public bool Use
    {
        get
        {
            return _use;
        }
    }
    public bool AllCaps
    {
        get
        {
            return _allCaps;
        }
    }
    public string CustomName
    {
        get
        {
            return _customName;
        }
    }

    public bool Exists
    {
        get;
        private set;
    }

	public void CheckExistence()
    {
		// Exists stays false until this runs. The path is "Language/" plus the enum name, e.g.
		// "Language/English".
		Exists = DataStorage.LoadFile<Language>("Language/" + _language.ToString()) != null;
    }
}
