/*
 * A key and a fallback are held, and Refresh writes the localized value for the key, or the
 * fallback when the key is empty. Awake subscribes to language changes and fills the text at once;
 * OnDestroy unsubscribes. SetText empties the key, so later language changes leave that literal
 * text alone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text whose content is looked up by key through Localization and refreshed on language change.
/// </summary>
public class UILocalizedText : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Text _text;
    [PALocalization]
    [SerializeField]
    private string _key = string.Empty;
    [SerializeField]
    private string _fallback = string.Empty;
    #endregion

    #region Unity
    private void Awake()
    {
        Localization.AddListener(OnLanguageUpdated);
        // With an empty key nothing is written here, so text set in the scene stays.
        OnLanguageUpdated();
    }

    private void OnDestroy()
    {
        Localization.RemoveListener(OnLanguageUpdated);
    }
    #endregion

    #region Public
    public void Set(string key)
    {
        // The key itself serves as the fallback text.
        Set(key, key);
    }

    public void Set(string key, string fallback)
    {
        _key = key;
        _fallback = fallback;
        Refresh();
    }

    public void SetText(string text)
    {
        _key = string.Empty;
        _fallback = text;
        Refresh();
    }
    #endregion

    #region Private
    private void OnLanguageUpdated()
    {
        if (!string.IsNullOrEmpty(_key))
            Refresh();
    }

    private void Refresh()
    {
        if (_text == null)
            _text = GetComponent<Text>();

        string value = _fallback;
        if (!string.IsNullOrEmpty(_key))
            Localization.TryGet(_key, out value, _fallback);
        _text.text = value;
    }
    #endregion
}
