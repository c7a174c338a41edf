using System;
using System.Collections.Generic;

namespace ZENRIVAN.Logs.Infrastructure
{
	/// <summary>Where the Logger writes its entries.</summary>
	public interface ILogTarget : IDisposable
	{
		void Write(List<LogInfo> logs);
	}
}
