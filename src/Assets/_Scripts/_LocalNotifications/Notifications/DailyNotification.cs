/*
 * Schedules its notification twelve hours after the next daily reward becomes available. It does
 * so only after SetLastActivationTime has been called with a time other than the fixed reference
 * value it checks against. For example, 3 hours until the next reward gives 15 hours, or 54000
 * seconds.
 */
using System;

[Serializable]
public class DailyNotification : LocalNotificationElement
{
    private bool activationSat;

    private DateTime lastActivationTime;

    public override bool PrepareNotification()
    {
        if (!activationSat || lastActivationTime == new DateTime(1970,1,1))
        {
            return false;
        }

        var t = DailyReward.GetTimeTillNext();

        t = t.Add(new TimeSpan(12, 0, 0));

        var seconds = (int)t.TotalSeconds;

        SetSecondsFromNow(seconds);

        return seconds > 0;
    }

    public void SetLastActivationTime(DateTime activationTime)
    {
        lastActivationTime = activationTime;

        activationSat = true;
    }
}
