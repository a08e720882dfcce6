/*
 * Makes a button unusable for a fixed wait after its last activation and shows the remaining time
 * on its label. Awake disables the button and either loads the last activation time from Prefs or
 * takes the current UTC time. While the button is disabled, Update rewrites the countdown each
 * frame and re-enables the button once DateTimeHelper reports the wait over.
 */
using UnityEngine.UI;
using System;

public class UIButtonTimed : UIButtonBehaviour
{
    [UnityEngine.Header("Prefs Key")]
    [UnityEngine.SerializeField] private bool usePrefs = false;
    [UnityEngine.SerializeField] private int minutes = 0;
    [UnityEngine.SerializeField] private int seconds = 0;
    [UnityEngine.Header("Text")]
    [UnityEngine.SerializeField] private Text label;
    [UnityEngine.SerializeField] private string prefsKey = "Key";

    [UnityEngine.Header("Time")]
    [UnityEngine.SerializeField] private int hours = 24;
    [UnityEngine.SerializeField] private string textActivate = "Press me!";
    [UnityEngine.SerializeField] private string textFailed = "Invalid";

    [UnityEngine.Header("Format")]
    [UnityEngine.SerializeField] private bool formatHoursEnabled   = true;
    [UnityEngine.SerializeField] private bool formatMinutesEnabled = true;
    [UnityEngine.SerializeField] private bool formatSecondsEnabled = true;

    private DateTime lastActivationTime = new DateTime();

    protected override void Awake()
    {
        base.Awake();

        onClicked += OnButtonClicked;

        interactable = false;
        label.text = textFailed;

        if (usePrefs)
        {
            lastActivationTime = Prefs.GetDateTime(prefsKey);
        }
        else
        {
            // Without prefs, the wait counts from this Awake, and clicks don't restart it.
            lastActivationTime = DateTime.UtcNow;
        }
    }

    protected void OnButtonClicked(object[] objs)
    {
        if (usePrefs)
        {
            lastActivationTime = DateTime.UtcNow;
            interactable = false;
            // Stored under prefsKey, which Awake reads back on the next load.
            Prefs.SetDateTime(prefsKey, lastActivationTime, CPlayerPrefs.EPriority.Normal);
        }
    }

    protected void Update()
    {
        if (!interactable)
        {
            var span = DateTimeHelper.GetSpan(lastActivationTime, hours, minutes, seconds);

            var text = string.Empty;
            // Enabled parts are joined with colons; with only hours and seconds enabled, 5 h 9 s
            // reads 05:09. TimeSpan.Hours is the 0–23 component, not the total hours.
            if (formatHoursEnabled)   text = span.Hours.ToString("00");

            if (formatMinutesEnabled) text += (string.IsNullOrEmpty(text)) ? span.Minutes.ToString("00") : ":" + span.Minutes.ToString("00");

            if (formatSecondsEnabled) text += (string.IsNullOrEmpty(text)) ? span.Seconds.ToString("00") : ":" + span.Seconds.ToString("00");

            label.text = text;
            interactable = DateTimeHelper.IsAfter(lastActivationTime, hours, minutes, seconds);
            if (interactable) label.text = textActivate;
        }
    }
}
