/*
 * Maps a log level to a Unity LogType by indexing a four-entry table with the level's integer
 * value: 0 and 1 give Log, 2 gives Warning and 3 gives Error.
 */
using ZENRIVAN.Logs.Infrastructure;
using UnityEngine;

namespace ZENRIVAN.Logs.DefaultImplementations.LogFormatters
{
    public static class UnityLogTypeHelper
    {
        private static readonly LogType[] LogLevelMap =
        {
            LogType.Log,
            LogType.Log,
            LogType.Warning,
            LogType.Error
        };

        public static LogType GetUnityLogType(LogLevel logLevel)
        {
            return LogLevelMap[(int) logLevel];
        }
    }
}
