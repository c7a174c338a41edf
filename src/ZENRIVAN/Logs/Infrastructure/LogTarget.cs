using System.Collections.Generic;

namespace ZENRIVAN.Logs.Infrastructure
{
	/// <summary>
	/// A target that formats each entry with its formatter and flushes the formatted entries.
	/// </summary>
	public abstract class LogTarget<T> : ILogTarget
	{
		private readonly ILogFormatter<T> _formatter;

		protected LogTarget(ILogFormatter<T> formatter)
		{
			_formatter = formatter;
		}

		public void Write(List<LogInfo> logs)
		{
			if (logs.Count == 1)
			{
				Flush(_formatter.Format(logs[0]));
				return;
			}
			var formatted = new List<T>(logs.Count);
			for (int c = logs.Count, i = 0; i < c; i++)
				formatted.Add(_formatter.Format(logs[i]));
			Flush(formatted);
		}

		protected abstract void Flush(T formatedLog);

		protected abstract void Flush(List<T> formatedLogs);

		public abstract void Dispose();
	}
}
