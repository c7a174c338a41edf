/*
 * Turns UTC timestamps into short relative-age text and local-time strings, and converts between
 * DateTime and Unix seconds. The relative-age text uses localized labels. The Unix conversions
 * count whole seconds from 1970-01-01, and the epoch's DateTimeKind is chosen by the caller or
 * defaults to UTC.
 */
using System;
using Game.Localization;

public class DateTimeConverter
{
    public static string AgoStyle(DateTime datetime)
    {
        // Elapsed time is measured from the current UTC clock, and each band below picks the
        // largest unit that keeps the count above zero. For example, 90 seconds gives "1
        // MinutesAgo" and 10 days gives "1 WeeksAgo". A future time gives negative seconds and so
        // falls into the seconds band.
        TimeSpan span = DateTime.UtcNow - datetime;

        double totalSeconds = (DateTime.UtcNow - datetime).TotalSeconds;
        if (totalSeconds < 60) {
            return string.Format("{0} {1}", (int)totalSeconds, Localization.GetText("SecondsAgo"));
        }

        if (totalSeconds < 3600) {
            return string.Format("{0} {1}", (int)span.TotalMinutes, Localization.GetText("MinutesAgo"));
        }

        if (totalSeconds < 86400) {
            return string.Format("{0} {1}", (int)span.TotalHours, Localization.GetText("HoursAgo"));
        }

        if (totalSeconds < (7 * 86400)) {
            return string.Format("{0} {1}", (int)span.TotalDays, Localization.GetText("DaysAgo"));
        }

        if (totalSeconds < (30 * 86400)) {
            // The cast binds before the division, so whole days are divided by 7 in integer
            // arithmetic: 13 days gives 1.
            return string.Format("{0} {1}", (int)span.TotalDays / 7, Localization.GetText("WeeksAgo"));
        }

        return Localization.GetText("MoreThanMonth");
    }

    public static string CulturalStyleShort(DateTime dateTime)
    {
        // ToLocalTime treats a value of Unspecified kind as UTC.
        return dateTime.ToLocalTime().ToShortTimeString();
    }

    public static string CulturalStyle(DateTime dateTime, string format = "g")
    {
        return dateTime.ToLocalTime().ToString(format, Localization.InvariantCultureInfo);
    }


    public static DateTime UnixTimeToDateTime(long unixtime)
    {
        return UnixTimeToDateTime(unixtime, DateTimeKind.Utc);
    }

    public static DateTime UnixTimeToDateTime(long unixtime, DateTimeKind baseTime)
    {
        DateTime result = (new DateTime(1970, 1, 1, 0, 0, 0, baseTime)).AddSeconds(unixtime);

        return result;
    }

    public static long ConvertToUnixTime (DateTime datetime)
    {
        return ConvertToUnixTime(datetime, DateTimeKind.Utc);
    }

    public static long ConvertToUnixTime (DateTime datetime, DateTimeKind baseTime)
    {
        var sinceUnix = new DateTime(1970, 1, 1, 0, 0, 0, baseTime);
        // DateTime subtraction ignores Kind, and the cast truncates toward zero, so 1.9 seconds
        // becomes 1.
        return (long)(datetime - sinceUnix).TotalSeconds;
    }
}
