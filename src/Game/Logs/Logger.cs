namespace Game.Logs
{
	/// <summary>
	/// The game's shared log: each line goes to the engine log, warnings and errors as such.
	/// </summary>
	public class Logger
	{
		private static readonly Logger _instance = new Logger();

		public static Logger Instance { get { return _instance; } }

		public void Log(LogLevel level, string message)
		{
			switch (level)
			{
				case LogLevel.Error:
					UnityEngine.Debug.LogError(message);
					break;
				case LogLevel.Warning:
					UnityEngine.Debug.LogWarning(message);
					break;
				default:
					UnityEngine.Debug.Log(message);
					break;
			}
		}
	}
}
