/*
 * Base handle for cancellable asynchronous work, tracked by a released flag that Release sets and
 * Dispose forwards to. The static helpers release a holder at most once and clear the caller's
 * reference. SafeCheck tells whether a holder is still live.
 */
using System;
using Game.Utils;
using Scripts.Utils;
using UnityEngine;

#pragma warning disable 1591

namespace Game.Core {
    public abstract class Holder : IDisposable {
        protected bool _isReleased;

        protected Holder() {
        }

        public bool IsReleased {
            get { return _isReleased; }
        }

        public void Dispose() {
            Release();
        }

        public virtual void Release() {
            _isReleased = true;
        }

        public static void SafeRelease(ref Holder holder) {
            if (holder != null) {

                if (!holder.IsReleased) {
                    holder.Release();
                }

                holder = null;
            }
        }

        /// <summary>
        /// Separate overload because a ref parameter must match the variable's declared type
        /// exactly, so a SimpleHolder variable cannot be passed as ref Holder.
        /// </summary>
        public static void SafeRelease(ref SimpleHolder holder) {
            if (holder != null) {

                if (!holder.IsReleased) {
                    holder.Release();
                }

                holder = null;
            }
        }

        public static bool SafeCheck(Holder holder) {
            return holder != null && !holder.IsReleased;
        }

        /// <summary>
        /// Invokes the action and then releases the holder, only if the holder's check passes.
        /// </summary>
        public static void SafeDeliver(Holder holder, Action action) {
            if (holder.SafeCheck()) {
                action.SafeInvoke();
                holder.SafeRelease();
            }
        }
    }
}
