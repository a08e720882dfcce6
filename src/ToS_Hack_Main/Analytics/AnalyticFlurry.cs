/*
 * Flurry backend behind the AbstractAnalytic interface. It starts a Flurry session with the given
 * key and sets the user id from DeviceUtility.GetUniqueDeviceIdentifier(true). It forwards events
 * and timed-event ends to FlurryAnalytics, and ends the Flurry session when the application quits.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class AnalyticFlurry : AbstractAnalytic
{
    #region Monobehaviour

    private void OnApplicationQuit()
    {
        FlurryAnalytics.onEndSession();
    }
    #endregion

    #region Public
    public override void StartSession(string key)
    {
        FlurryAnalytics.startSession(key, false);
        FlurryAnalytics.setUserID(DeviceUtility.GetUniqueDeviceIdentifier(true));
    }
    /// <summary>
    /// Left empty; the Flurry session is ended in OnApplicationQuit instead.
    /// </summary>
    public override void EndSession()
    {
    }

    /// <summary>
    /// The overloads without isTimed log untimed events, passing false.
    /// </summary>
    public override void LogEvent(string eventName)
    {
        LogEvent(eventName, false);
    }
    public override void LogEvent(string eventName, bool isTimed)
    {
        FlurryAnalytics.logEvent(eventName, isTimed);
    }
    public override void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        LogEvent(eventName, parameters, false);
    }
    public override void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        FlurryAnalytics.logEvent(eventName, parameters, isTimed);
    }

    public override void EndTimedEvent(string eventName)
    {
        FlurryAnalytics.endTimedEvent(eventName);
    }
    public override void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        FlurryAnalytics.endTimedEvent(eventName, parameters);
    }
    #endregion
}
