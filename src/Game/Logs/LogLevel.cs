namespace Game.Logs
{
	/// <summary>
	/// Severity of a game log line, lowest first.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		Info,
		Warning,
		Error
	}
}
