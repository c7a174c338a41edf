// Stand-in for strange signals (StrangeIoC, strange.extensions.signal.api): the signal interface
// and the exception a signal command binder throws.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.api
{
	public interface IBaseSignal
	{
		List<Type> GetTypes();
	}

	public enum SignalExceptionType
	{
		COMMAND_VALUE_NOT_FOUND,
		COMMAND_VALUE_CONFLICT,
		COMMAND_NULL_INJECTION
	}

	public class SignalException : Exception
	{
		public SignalException(string message, SignalExceptionType exceptionType) : base(message)
		{
			Type = exceptionType;
		}

		public SignalExceptionType Type { get; private set; }
	}
}
