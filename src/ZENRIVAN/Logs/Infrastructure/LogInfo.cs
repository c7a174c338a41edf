/*
 * Of its two constructors, the exception one routes to the main one with the Error level and the
 * exception's stack trace. ToString joins the level, message, exception and trace into one text.
 */
using System;
using System.Text;

namespace ZENRIVAN.Logs.Infrastructure
{
	/// <summary>
	/// One log entry: its level, message, tags and stack trace (or the exception it tells of),
	/// stamped with the time it was made.
	/// </summary>
	public class LogInfo
	{
		public LogInfo(LogLevel logLevel, string message, uint tagsMask, string stackTrace)
		{
			LogLevel = logLevel;
			Message = message;
			TagsMask = tagsMask;
			StackTrace = stackTrace;
			// DateTime.Now is local time, taken when the entry is built, not when it is written.
			Time = DateTime.Now;
		}

		/// <summary>
		/// A null exception gives a null stack trace, and Exception stays null.
		/// </summary>
		public LogInfo(Exception exception, string message, uint tagsMask)
			: this(LogLevel.Error, message, tagsMask, exception == null ? null : exception.StackTrace)
		{
			Exception = exception;
		}

		public LogLevel LogLevel { get; private set; }

		public string Message { get; private set; }

		public uint TagsMask { get; private set; }

		public string StackTrace { get; private set; }

		public Exception Exception { get; private set; }

		public DateTime Time { get; private set; }

		public override string ToString()
		{
			var text = new StringBuilder();
			// Example: Error, message "Load failed", an IOException "Disk full" and a trace give
			// "[Error] Load failed: IOException: Disk full", then the trace on its own line.
			text.Append('[').Append(LogLevel).Append("] ");
			if (!string.IsNullOrEmpty(Message))
				text.Append(Message);
			if (Exception != null)
			{
				// The separator is added only when a message comes before the exception.
				if (!string.IsNullOrEmpty(Message))
					text.Append(": ");
				text.Append(Exception.GetType().Name).Append(": ").Append(Exception.Message);
			}
			if (!string.IsNullOrEmpty(StackTrace))
				text.AppendLine().Append(StackTrace);
			return text.ToString();
		}
	}
}
