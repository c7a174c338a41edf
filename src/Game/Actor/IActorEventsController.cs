/*
 * Actor events keyed by an integer index, with byte-array payloads: handlers are added or removed
 * per index, events are executed with a flag for local execution, and state for an index is
 * requested through paired delegates.
 */
using System;

namespace Game.Actor
{
	/// <summary>
	/// The payload is passed by ref, so the delegate can assign a different array in its place.
	/// </summary>
	public delegate void RequestStateDelegate (ref byte[] args);

	public delegate void ResponseStateDelegate (byte[] args);

	public interface IActorEventsController
	{
		void ExecuteActorEvent (int index, byte[] args, bool executeLocally);

		/// <summary>
		/// Subscribers receive the event index and its payload.
		/// </summary>
		event Action<int, byte[]> ActorEventExecutedEvent;

		void AddEvent (int index, Action<IActor, byte[]> action, RequestStateDelegate requestStateDelegate, bool unique);

		void RemoveEvent (int index, Action<IActor, byte[]> action, RequestStateDelegate requestState, ResponseStateDelegate responceState);

		void RequestState (int index, ResponseStateDelegate responseStateDelegate);
	}
}
