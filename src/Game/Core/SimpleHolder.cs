/*
 * Concrete Holder with no extra behaviour.
 */
using UnityEngine;

#pragma warning disable 1591

namespace Game.Core {
    public class SimpleHolder : Holder {
        public SimpleHolder() { }
    }
}
