/*
 * Estimates the server clock from the last server time received plus local ticks elapsed since
 * then. It converts between server millisecond timestamps, DateTime values and time remaining.
 * Values are in milliseconds except NowTimestamp, which returns seconds.
 */
using BattleMechs.Client.Message;
using System;

public static class ServerTimeUtils
{
    public static long currentServerTime
    {
        get
        {
            // Example: SetServerTime(1000000) at tick 5000, read at tick 7500, gives 1002500.
            // Before any SetServerTime both fields are 0, so this returns the raw tick count.
            return _serverTime + (MonoTimer_GetTime() - _updateTime);
        }
    }

    public static DateTime LocalTimeFromServerTime()
    {
        return LocalTimeFromServerTime(currentServerTime);
    }

    public static DateTime LocalTimeFromServerTime(long serverTime)
    {
        DateTime utcEra = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
        var utcDateTime = utcEra.AddMilliseconds(serverTime);
        return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc);
    }

    public static void SetServerTime(long serverTime)
    {
        _serverTime = serverTime;
        _updateTime = MonoTimer_GetTime();
    }

    public static TimeSpan GetDeltaTime(long anyServerTime)
    {
        // The result is positive for a time still ahead of the estimated server clock and negative
        // once that time has passed.
        return TimeSpan.FromMilliseconds(anyServerTime - currentServerTime);
    }

    public static float GetDeltaTimeInSec(long anyServerTime)
    {
        return (float)GetDeltaTime(anyServerTime).TotalSeconds;
    }

    public static float GetUpgradeRestTime(UpgradeResponse upgradeInfo)
    {
        return GetDeltaTimeInSec(UpgradeEndServerTime(upgradeInfo));
    }

    public static long UpgradeEndServerTime(UpgradeResponse upgradeInfo)
    {
        if (upgradeInfo == null)
        {
            // With no upgrade info the end time is 0, so GetUpgradeRestTime then returns a large
            // negative number of seconds.
            return 0;
        }

        // upgradeTime is scaled by 1000 before it is added to startTime; for example, 10000 + 60 *
        // 1000 gives 70000.
        return upgradeInfo.startTime + upgradeInfo.upgradeTime * 1000;
    }

    public static long NowTimestamp()
    {
        return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public static long GetTimestamp(DateTime dateTime)
    {
        return (long)dateTime.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
    }

    public static DateTime GetDateTimeFromTimestamp(long timestamp)
    {
        return new DateTime(1970, 1, 1).AddMilliseconds(timestamp);
    }

    static long MonoTimer_GetTime()
    {
        return Environment.TickCount;
    }

    static long _serverTime = 0;
    private static long _updateTime;
}
