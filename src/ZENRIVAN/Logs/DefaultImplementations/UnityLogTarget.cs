/*
 * Writes formatted LogInfo entries to the Unity console. It gives the base class a
 * LogInfoFormatter and picks each entry's console type from its level through UnityLogTypeHelper.
 */
using System.Collections.Generic;
using ZENRIVAN.Logs.DefaultImplementations.LogFormatters;
using ZENRIVAN.Logs.Infrastructure;
using UnityEngine;

namespace ZENRIVAN.Logs.DefaultImplementations
{
    public class UnityLogTarget : LogTarget<LogInfo>
    {
        public UnityLogTarget() : base(new LogInfoFormatter())
        {
        }

        protected override void Flush(LogInfo formatedLog)
        {
            Debug.unityLogger.Log(UnityLogTypeHelper.GetUnityLogType(formatedLog.LogLevel), formatedLog.ToString());
        }

        protected override void Flush(List<LogInfo> formatedLogs)
        {
            // A batch flush writes the entries one at a time, in list order.
            for (int c = formatedLogs.Count, i = 0; i < c; i++)
            {
                Flush(formatedLogs[i]);
            }
        }

        public override void Dispose()
        {
        }
    }
}
