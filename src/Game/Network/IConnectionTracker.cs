/*
 * Holds a connection manager and a settable callback for detected connection drops.
 */
using Game.Core;
using System;

namespace Game.Network
{
	public interface IConnectionTracker
	{
		Action onConnectionDropDetected { get; set; }
		IConnectionManager ConnectionManager { get; set; }
	}
}
