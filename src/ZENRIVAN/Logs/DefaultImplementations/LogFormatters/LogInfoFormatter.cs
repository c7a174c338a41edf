using ZENRIVAN.Logs.Infrastructure;

namespace ZENRIVAN.Logs.DefaultImplementations.LogFormatters
{
	/// <summary>Hands the entry on as it is.</summary>
	public class LogInfoFormatter : ILogFormatter<LogInfo>
	{
		public LogInfo Format(LogInfo logInfo)
		{
			return logInfo;
		}
	}
}
