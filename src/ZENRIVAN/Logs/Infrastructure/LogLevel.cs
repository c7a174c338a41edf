namespace ZENRIVAN.Logs.Infrastructure
{
	/// <summary>
	/// Severity, lowest first: LogManager drops levels below its threshold by this order and
	/// UnityLogTypeHelper indexes its map by the value.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		Info,
		Warning,
		Error
	}
}
