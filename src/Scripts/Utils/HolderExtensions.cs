/*
 * Extension wrappers that forward to Holder's static delivery, release and check helpers.
 */
using System;
using Game.Core;

namespace Scripts.Utils {
    public static class HolderExtensions {
        public static void SafeDeliver(this Holder holder, Action action) {
            Holder.SafeDeliver(holder, action);
        }

        /// <summary>
        /// ref binds this method's own parameter, so a reassignment inside Holder.SafeRelease never
        /// reaches the caller's variable.
        /// </summary>
        public static void SafeRelease(this Holder holder) {
            Holder.SafeRelease(ref holder);
        }

        public static void SafeRelease(this SimpleHolder simpleHolder) {
            Holder.SafeRelease(ref simpleHolder);
        }

        public static bool SafeCheck(this Holder holder) {
            return Holder.SafeCheck(holder);
        }
    }
}
