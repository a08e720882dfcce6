/*
 * Compares a start time plus an offset of hours, minutes and seconds with the current UTC time,
 * and formats a count of seconds as clock text.
 */
using System;

public static class DateTimeHelper
{
    /// <summary>
    /// The span is positive while the offset end still lies ahead of UtcNow: a start one hour ago
    /// plus 2 hours gives about +1 hour.
    /// </summary>
    public static TimeSpan GetSpan(DateTime time, int hours, int minutes, int seconds)
    {
        // Only the ticks are copied, so DateTimeKind is dropped and the input is compared as if it
        // were UTC.
        DateTime date = new DateTime(time.Ticks);
        date = date.AddHours(hours);
        date = date.AddMinutes(minutes);
        date = date.AddSeconds(seconds);

        return date - DateTime.UtcNow;
    }

    /// <summary>
    /// True while the offset end is still in the future.
    /// </summary>
    public static bool IsBefore(DateTime time, int hours, int minutes, int seconds)
    {
        DateTime date = new DateTime(time.Ticks);
        date = date.AddHours(hours);
        date = date.AddMinutes(minutes);
        date = date.AddSeconds(seconds);

        return date > DateTime.UtcNow;
    }

    public static bool IsAfter(DateTime time, int hours, int minutes, int seconds)
    {
        DateTime date = new DateTime(time.Ticks);
        date = date.AddHours(hours);
        date = date.AddMinutes(minutes);
        date = date.AddSeconds(seconds);

        return date < DateTime.UtcNow;
    }

    /// <summary>
    /// 3725 seconds with ':' and all parts included gives "1:02:05". Without hours, minutes wrap at
    /// 60 and lose their padding, giving "2:05". Hours are never padded.
    /// </summary>
    public static string Format(int totalSeconds, char separator, bool includeHours, bool includeMinutes, bool includeSeconds)
    {
        string time = string.Empty;
        if (includeHours)
            time += (totalSeconds / 3600).ToString();
        if (includeMinutes)
        {
            if (includeHours)
                time += separator;
            time += ((totalSeconds / 60) % 60).ToString(includeHours ? "00" : "#0");
        }
        if (includeSeconds)
        {
            if (includeHours || includeMinutes)
                time += separator;
            time += (totalSeconds % 60).ToString("00");
        }

        return time;
    }
}
