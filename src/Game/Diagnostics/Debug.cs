using System.Diagnostics;
using UnityEngine;
#if ALLOW_DUMMIES
	using UnityDebug = Game.Diagnostics.Utils.UnityDebugDummyLogger;
#else
	using UnityDebug = UnityEngine.Debug;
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
				UnityDebug.LogError(message);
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
					UnityDebug.LogErrorFormat(message, args);
					break;
				
				case LogLevel.Assert:
					break;
				
				case LogLevel.Warning:
					UnityDebug.LogWarningFormat(message, args);
					break;
				
				case LogLevel.Log:
					UnityDebug.LogFormat(message, args);
					break;
			}
		}
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Log(string message) { UnityDebug.Log(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Log(object message) { UnityDebug.Log(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Log(string message, object obj) { UnityDebug.Log(string.Format("{0}: {1}", message, obj)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogFormat(string message, params object[] args) { UnityDebug.LogFormat(message, args); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarning(string message) { UnityDebug.LogWarning(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarning(object message) { UnityDebug.LogWarning(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarning(string message, object obj) { UnityDebug.LogWarning(string.Format("{0}: {1}", message, obj)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarningFormat(string message, params object[] args) { UnityDebug.LogWarningFormat(message, args); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogError(string message) { UnityDebug.LogError(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogError(object message) { UnityDebug.LogError(message); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogError(string message, object obj) { UnityDebug.LogError(string.Format("{0}: {1}", message, obj)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogErrorFormat(string message, params object[] args) { UnityDebug.LogErrorFormat(message, args); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogException(string message, System.Exception e) { UnityDebug.LogError(string.Format("{0}: {1}", message, e)); }
		
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void LogException(System.Exception e) { UnityDebug.LogError(string.Format("{0}", e)); }

		#endregion
	}
}
