/*
 * Subscribes listeners to strange signals and UnityEvents and returns a DeferredDisposable that
 * unsubscribes. The subscriptions can then be gathered in a DisposableCollection or tied to an
 * owner's life.
 */
using System;
using Solvovel.App.Utils.DisposableManagement;
using strange.extensions.signal.impl;
using UnityEngine.Events;

namespace Solvovel.App.Utils.Extensions
{
	public static class SignalExtensions
	{
        public static IDisposable MapListener(this Signal signal, Action action)
        {
            signal.AddListener(action);
            // The lambda keeps the same delegate instance that was added, so RemoveListener finds
            // it. A method group such as Dispatch is converted once at the call and stays matched.
            return new DeferredDisposable(() => signal.RemoveListener(action));
        }

        public static IDisposable MapListener<T>(this Signal<T> signal, Action<T> action)
        {
            signal.AddListener(action);
            return new DeferredDisposable(() => signal.RemoveListener(action));
        }

        public static IDisposable MapListener<T0, T1>(this Signal<T0, T1> signal, Action<T0, T1> action)
        {
            signal.AddListener(action);
            return new DeferredDisposable(() => signal.RemoveListener(action));
        }

        public static IDisposable MapListener<T0, T1, T2>(this Signal<T0, T1, T2> signal, Action<T0, T1, T2> action)
        {
            signal.AddListener(action);
            return new DeferredDisposable(() => signal.RemoveListener(action));
        }

        public static IDisposable MapListener(this UnityEvent unityEvent, UnityAction action)
        {
            unityEvent.AddListener(action);
            return new DeferredDisposable(() => unityEvent.RemoveListener(action));
        }
	}
}
