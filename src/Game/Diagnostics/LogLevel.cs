/*
 * Log severities ordered Assert, Error, Warning and Log, valued zero to three.
 */
namespace Game.Diagnostics
{
	public enum LogLevel
	{
		Assert,
		Error,
		Warning,
		Log
	}
}
