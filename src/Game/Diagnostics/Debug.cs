using System.Diagnostics;
using UnityEngine;
#if ALLOW_DUMMIES
	using Debug = Game.Diagnostics.Utils.UnityDebugDummyLogger;
#else
	using Debug = UnityEngine.Debug;
#endif

namespace Game.Diagnostics
{
	/// <summary>
	/// Methods are disabled in non-editor, non-devebopment mode
	/// </summary>
	public static class Debug
	{
		#region assert
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Assert(bool condition)
		{
		}
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Debug.LogError(message);
			}
		}
		
		#endregion
		
		#region wrappers
		
		/// <summary>
		/// Log message at provided log level
		/// </summary>
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogIf(bool condition, LogLevel logLevel, string message, params object[] args)
		{
			if (!condition) 
				return;
			
			switch(logLevel)
			{
				case LogLevel.Error:
					Debug.LogErrorFormat(message, args);
					break;
				
				case LogLevel.Assert:
					break;
				
				case LogLevel.Warning:
					Debug.LogWarningFormat(message, args);
					break;
				
				case LogLevel.Log:
					Debug.LogFormat(message, args);
					break;
			}
		}
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Log(string message) { Debug.Log(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Log(object message) { Debug.Log(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Log(string message, object obj) { Debug.Log(string.Format("{0}: {1}", message, obj)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogFormat(string message, params object[] args) { Debug.LogFormat(message, args); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarning(string message) { Debug.LogWarning(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarning(object message) { Debug.LogWarning(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarning(string message, object obj) { Debug.LogWarning(string.Format("{0}: {1}", message, obj)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarningFormat(string message, params object[] args) { Debug.LogWarningFormat(message, args); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogError(string message) { Debug.LogError(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogError(object message) { Debug.LogError(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogError(string message, object obj) { Debug.LogError(string.Format("{0}: {1}", message, obj)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogErrorFormat(string message, params object[] args) { Debug.LogErrorFormat(message, args); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogException(string message, System.Exception e) { Debug.LogError(string.Format("{0}: {1}", message, e)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogException(System.Exception e) { Debug.LogError(string.Format("{0}", e)); }

		#endregion
	}
}
