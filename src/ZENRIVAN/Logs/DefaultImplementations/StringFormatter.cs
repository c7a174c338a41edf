using ZENRIVAN.Logs.Infrastructure;

namespace ZENRIVAN.Logs.DefaultImplementations
{
	/// <summary>Writes the entry as one line of text with its time.</summary>
	public class StringFormatter : ILogFormatter<string>
	{
		public string Format(LogInfo logInfo)
		{
			return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", logInfo.Time, logInfo);
		}
	}
}
