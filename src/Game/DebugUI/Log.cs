/*
 * Captured log entry holding the message text, stack trace and Unity log type.
 */
using UnityEngine;

namespace Game.DebugUI
{
	public struct Log
	{
		public string Message;
		public string StackTrace;
		public LogType LogType;
	}
}
