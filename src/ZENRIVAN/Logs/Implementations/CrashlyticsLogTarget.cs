/*
 * Sends formatted log strings to Crashlytics with one Crashlytics.Log call per entry. Batches are
 * split into single calls, and Dispose has nothing to release.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using ZENRIVAN.Logs.DefaultImplementations;
using ZENRIVAN.Logs.Infrastructure;

namespace ZENRIVAN.Logs.Implementations
{
  public class CrashlyticsLogTarget : LogTarget<string>
  {
    public CrashlyticsLogTarget()
      : base(new StringFormatter())
    {
    }

    protected override void Flush(string formatedLog)
    {
      Crashlytics.Log(formatedLog);
    }

    protected override void Flush(List<string> formatedLogs)
    {
      var count = formatedLogs.Count;
      for (var i = 0; i < count; i++)
      {
        Flush(formatedLogs[i]);
      }
    }

    public override void Dispose()
    {
    }
  }
}
