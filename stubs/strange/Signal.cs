// Stand-in for strange signals (StrangeIoC, strange.extensions.signal.impl): Signal and Signal<...>
// with up to three arguments. Dispatch calls the typed listeners in the order they were added, then
// the base listeners with the arguments as an object array. A listener is added only once.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.impl
{
	public class BaseSignal : IBaseSignal
	{
		private Action<IBaseSignal, object[]> _baseListener;

		public void Dispatch(object[] args)
		{
			var listener = _baseListener;
			if (listener != null)
			{
				listener(this, args);
			}
		}

		public virtual List<Type> GetTypes()
		{
			return new List<Type>();
		}

		/// <summary>
		/// Unlike StrangeIoC's BaseSignal, this stub has no way to remove a base listener and no
		/// AddOnce.
		/// </summary>
		public void AddListener(Action<IBaseSignal, object[]> callback)
		{
			_baseListener = AddUnique(_baseListener, callback);
		}

		protected static T AddUnique<T>(T listeners, T callback) where T : Delegate
		{
			if (listeners != null && Array.IndexOf(listeners.GetInvocationList(), callback) >= 0)
			{
				return listeners;
			}
			return (T)Delegate.Combine(listeners, callback);
		}
	}

	public class Signal : BaseSignal
	{
		private Action _listener;

		public void AddListener(Action callback)
		{
			_listener = AddUnique(_listener, callback);
		}

		public void RemoveListener(Action callback)
		{
			_listener -= callback;
		}

		public void Dispatch()
		{
			var listener = _listener;
			if (listener != null)
			{
				listener();
			}
			Dispatch(null);
		}
	}

	public class Signal<T> : BaseSignal
	{
		private Action<T> _listener;

		public void AddListener(Action<T> callback)
		{
			_listener = AddUnique(_listener, callback);
		}

		public void RemoveListener(Action<T> callback)
		{
			_listener -= callback;
		}

		public override List<Type> GetTypes()
		{
			return new List<Type> { typeof(T) };
		}

		public void Dispatch(T type1)
		{
			var listener = _listener;
			if (listener != null)
			{
				listener(type1);
			}
			Dispatch(new object[] { type1 });
		}
	}

	public class Signal<T, U> : BaseSignal
	{
		private Action<T, U> _listener;

		public void AddListener(Action<T, U> callback)
		{
			_listener = AddUnique(_listener, callback);
		}

		public void RemoveListener(Action<T, U> callback)
		{
			_listener -= callback;
		}

		public override List<Type> GetTypes()
		{
			return new List<Type> { typeof(T), typeof(U) };
		}

		public void Dispatch(T type1, U type2)
		{
			var listener = _listener;
			if (listener != null)
			{
				listener(type1, type2);
			}
			Dispatch(new object[] { type1, type2 });
		}
	}

	public class Signal<T, U, V> : BaseSignal
	{
		private Action<T, U, V> _listener;

		public void AddListener(Action<T, U, V> callback)
		{
			_listener = AddUnique(_listener, callback);
		}

		public void RemoveListener(Action<T, U, V> callback)
		{
			_listener -= callback;
		}

		public override List<Type> GetTypes()
		{
			return new List<Type> { typeof(T), typeof(U), typeof(V) };
		}

		public void Dispatch(T type1, U type2, V type3)
		{
			var listener = _listener;
			if (listener != null)
			{
				listener(type1, type2, type3);
			}
			Dispatch(new object[] { type1, type2, type3 });
		}
	}
}
