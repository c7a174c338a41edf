namespace ZENRIVAN.Logs.Infrastructure
{
	/// <summary>Turns a log entry into what a target writes.</summary>
	public interface ILogFormatter<T>
	{
		T Format(LogInfo logInfo);
	}
}
