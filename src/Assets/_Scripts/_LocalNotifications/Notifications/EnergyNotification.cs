/*
 * Uses the time until energy is full as the notification delay; it returns false when there is no
 * Energy singleton.
 */
using System;
using UnityEngine;

[Serializable]
public class EnergyNotification : LocalNotificationElement
{
    public override bool PrepareNotification()
    {
        if (MonoSingleton<Energy>.Instance == null)
        {
            return false;
        }

        var seconds = MonoSingleton<Energy>.Instance.TimeUntilFullEnergy();

        var secondsFromNow = Mathf.FloorToInt(seconds);

        SetSecondsFromNow(secondsFromNow);

        // A result between -1 and 1 returns true, but its floored delay of 0 is stored as -1, and
        // the manager skips that.
        return seconds > -1;
    }
}
