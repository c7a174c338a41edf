/*
 * Connection state with a settable change callback, and a ping with success, timeout and
 * send-failure callbacks.
 */
using Game.Core;
using System;

namespace Game.Network
{
	public interface IConnectionManager
	{
		Action onConnectionStateChanged { get; set; }
		bool Connected { get; }
		Holder Ping(Action<int> onSuccess, Action<int> onTimeout, Action onSendFailure);
	}
}
