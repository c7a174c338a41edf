// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent,
// whose listeners are really invoked: the persistent ones (an object and its method's name, as the
// editor links them, kept and copied with the object) first, then the runtime ones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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
		[Serializable]
		private sealed class PersistentCall
		{
			public Object target;
			public string methodName;
			// The editor's static argument of the call (a bool, number or string), or none.
			public object argument;
		}

		private readonly List<Delegate> _listeners = new List<Delegate>();
		private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		/// <summary>The editor's link of the event to a method of an object, by the method's name, with its static argument if given.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null)
		{
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		// Calls each persistent listener's method: the one taking the event's arguments (or the
		// call's static argument, by their types), else the one taking none.
		protected void InvokePersistent(params object[] given)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call.target == null)
					continue;
				object[] args = call.argument != null ? new[] { call.argument } : given;
				MethodInfo none = null, taking = null;
				foreach (MethodInfo m in call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == call.methodName && m.GetParameters().Length == 0)
						none = none ?? m;
					else if (m.Name == call.methodName && args.Length > 0 && m.GetParameters().Length == args.Length
						&& m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(fits => fits))
						taking = taking ?? m;
				if (taking != null)
					taking.Invoke(call.target, args);
				else if (none != null)
					none.Invoke(call.target, null);
			}
		}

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
			InvokePersistent();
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
			InvokePersistent(arg0);
			foreach (var d in GetDelegates())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
