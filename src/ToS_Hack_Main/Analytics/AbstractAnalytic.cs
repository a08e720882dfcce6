/*
 * Abstract MonoBehaviour base that each analytics component implements: session start and end,
 * four LogEvent overloads combining optional string parameters with a timed flag, and two
 * EndTimedEvent overloads.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One analytics provider (Flurry, ...) driven by Analytics.
/// </summary>
public abstract class AbstractAnalytic : MonoBehaviour
{
    public abstract void StartSession(string key);
    public abstract void EndSession();

    public abstract void LogEvent(string eventName);
    public abstract void LogEvent(string eventName, bool isTimed);
    public abstract void LogEvent(string eventName, Dictionary<string, string> parameters);
    public abstract void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed);

    public abstract void EndTimedEvent(string eventName);
    public abstract void EndTimedEvent(string eventName, Dictionary<string, string> parameters);
}
