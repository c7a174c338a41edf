using System;
using System.Collections.Generic;
using ZENRIVAN.Logs.Infrastructure;
using ZENRIVAN.Logs.Utils;

namespace ZENRIVAN.Logs
{
	/// <summary>
	/// (In ZENRIVAN.Logs so that LogManager's name does not clash with UnityEngine.Logger.)
	/// Keeps log entries and writes them to its targets once the oldest is FlushAtAge ms old, there
	/// are FlushAtCount of them or their text reaches FlushAtStrSize characters (or on Flush).
	/// Errors are written at once. Safe to call from any thread.
	/// </summary>
	public class Logger : IDisposable
	{
		private readonly object _lock = new object();
		private readonly List<ILogTarget> _targets = new List<ILogTarget>();
		private List<LogInfo> _pending = new List<LogInfo>();
		private int _pendingSize;
		private bool _disposed;

		public Logger(int flushAtAge, int flushAtCount, int flushAtStrSize)
		{
			FlushAtAge = flushAtAge;
			FlushAtCount = flushAtCount;
			FlushAtStrSize = flushAtStrSize;
			LoadingNotifier = new LoadingNotifier();
			LoadingNotifier.NotifyLoaded();
		}

		public int FlushAtAge { get; set; }

		public int FlushAtCount { get; set; }

		public int FlushAtStrSize { get; set; }

		/// <summary>Tells when the logger is ready.</summary>
		public LoadingNotifier LoadingNotifier { get; private set; }

		public void AddTarget(ILogTarget target)
		{
			lock (_lock)
				_targets.Add(target);
		}

		public void Log(LogInfo logInfo)
		{
			bool flush;
			lock (_lock)
			{
				if (_disposed)
					return;
				_pending.Add(logInfo);
				_pendingSize += logInfo.Message == null ? 0 : logInfo.Message.Length;
				flush = logInfo.LogLevel == LogLevel.Error
					|| _pending.Count >= FlushAtCount
					|| _pendingSize >= FlushAtStrSize
					|| (DateTime.Now - _pending[0].Time).TotalMilliseconds >= FlushAtAge;
			}
			if (flush)
				Flush();
		}

		public void Flush()
		{
			lock (_lock)
			{
				if (_pending.Count == 0)
					return;
				List<LogInfo> logs = _pending;
				_pending = new List<LogInfo>();
				_pendingSize = 0;
				foreach (ILogTarget target in _targets)
					target.Write(logs);
			}
		}

		public void Dispose()
		{
			Flush();
			lock (_lock)
			{
				_disposed = true;
				foreach (ILogTarget target in _targets)
					target.Dispose();
				_targets.Clear();
			}
		}
	}
}
