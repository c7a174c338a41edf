/*
 * Bridges RSG promises and Unity coroutines run by the application's coroutine runner. AsPromise
 * wraps an enumerator, AsRoutine waits on a promise, and AsDisposable ties stopping a coroutine to
 * Dispose.
 */
using System;
using System.Collections;
using Game.Core;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using RSG;
using UnityEngine;

namespace Solvovel.App.Utils
{
    public static class CoroutineUtils
    {
        public static IPromise AsPromise(this IEnumerator enumerator)
        {
            var resultPromise = new RSG.Promise();
            // Yielding the enumerator inside WaitTilEnd runs it as a nested coroutine, so the
            // promise resolves only after it finishes. This code never rejects the promise.
            var coroutine = ApplicationContext.CoroutineRunner.Start(WaitTilEnd(enumerator, resultPromise));
            resultPromise.Finally(() => ApplicationContext.CoroutineRunner.Stop(coroutine));
            return resultPromise;
        }

        private static IEnumerator WaitTilEnd(IEnumerator routune, RSG.Promise promise)
        {
            yield return routune;
            promise.Resolve();
        }

        /// <summary>
        /// Each overload stops the coroutine on Dispose through its own stopper, and a null
        /// coroutine is skipped.
        /// </summary>
        public static IDisposable AsDisposable(this Coroutine coroutine, MonoBehaviour master)
        {
            return new DeferredDisposable(() => coroutine.May(master.StopCoroutine));
        }
        public static IDisposable AsDisposable(this Coroutine coroutine, GameUI.ICoroutineRunner master)
        {
            return new DeferredDisposable(() => coroutine.May(master.Stop));
        }
        public static IDisposable AsDisposable(this Coroutine coroutine)
        {
            return new DeferredDisposable(() => coroutine.May(Game.Core.ApplicationContext.CoroutineRunner.Stop));
        }

        /// <summary>
        /// Another coroutine can yield the returned coroutine to wait until the promise resolves or
        /// rejects.
        /// </summary>
        public static Coroutine AsRoutine(this IPromise promise)
        {
            return ApplicationContext.CoroutineRunner.Start(WaitForPormise(promise));
        }

        /// <summary>
        /// Waits while the promise is pending; the coroutine ends once it is resolved or rejected.
        /// </summary>
        private static IEnumerator WaitForPormise(IPromise promise)
        {
            while (promise.CurState == PromiseState.Pending)
                yield return null;
        }
    }
}
