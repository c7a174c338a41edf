/*
 * Adapts a callback-driven operation for Unity coroutines. HolderResult passes its own completion
 * and failure callbacks to the function that starts the work and keeps the returned Holder. When
 * either callback fires, it sets the flags and releases the holder. Wait yields until Complete is
 * set, and Failed tells which outcome occurred.
 */
using System;
using UnityEngine;

namespace Game.Core {
    public sealed class HolderResult {
        private Holder holder;

        public bool Complete;
        public bool Failed;

        /// <summary>
        /// The third callback is wired to SetFailed, so a cancel counts as a failure.
        /// </summary>
        public HolderResult(Func<Action, Action, Action, Holder> fn, bool withcancel) {
            holder = fn(SetComplete, SetFailed, SetFailed);
        }

        public HolderResult(Func<Action, Action, Holder> fn) {
            holder = fn(SetComplete, SetFailed);
        }

        public void SetComplete() {
            
            Failed = false;
            Complete = true;

            Holder.SafeRelease(ref holder);
        }

        public void SetFailed() {

            Failed = true;
            Complete = true;

            Holder.SafeRelease(ref holder);
        }

        public CustomYieldInstruction Wait() {
            return new WaitUntil(() => Complete);
        }
    }

    /// <summary>
    /// Coroutine-waitable slot for a typed result. SetComplete stores the result and the failure
    /// flag. Reset clears only Complete, so Failed and Result keep their last values until the next
    /// SetComplete.
    /// </summary>
    internal class CallbackCoroutineResult<T> {

        public bool Complete;
        public bool Failed;

        public T Result;

        public void SetComplete(bool failed, ref T res) {

            Failed = failed;

            Complete = true;

            Result = res;
        }

        public void Reset() {
            Complete = false;
        }

        public CustomYieldInstruction Wait() {
            return new WaitUntil(() => Complete);
        }
    }
}
