// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent,
// whose runtime listeners are really invoked. Inspector (persistent) listeners do not exist here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	/// <summary>
	/// Keeps the runtime listeners in the order they were added; invoking walks a copy, so a
	/// listener may add or remove listeners while the event runs.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> _listeners = new List<Delegate>();

		protected void AddDelegate(Delegate listener)
		{
			if (listener != null)
				_listeners.Add(listener);
		}

		protected void RemoveDelegate(Delegate listener)
		{
			if (listener == null)
				return;
			for (int i = _listeners.Count - 1; i >= 0; i--)
			{
				if (_listeners[i].Equals(listener))
					_listeners.RemoveAt(i);
			}
		}

		protected Delegate[] GetDelegates()
		{
			return _listeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

		public void Invoke()
		{
			foreach (var d in GetDelegates())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var d in GetDelegates())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
