using System;
using UnityEngine;

namespace Game.Core {
    public static class GameCoreUtils {
        /// <summary>
        /// Performs linecast  
        /// Usually avoids unneccessary allocations in natice code, resulting in big performance boost
        /// Though the final size of raycastHitsBuffer isn't known at compile time (you should specify it),
        /// in most cases it's unlikely to increase (usually no more then 2-3 objects on the way)
        /// </summary>
        public static Int32 RaycastNonAlloc(Vector3 fromPosition, Vector3 toPosition,
                                            ref RaycastHit[] raycastHitBuffer, Int32 layerMask,
                                            bool increaseBufferInCaseOfConflict = true) {
            var delta = toPosition - fromPosition;
            // A hit count equal to the buffer length may mean hits were dropped, because Unity
            // fills at most Length entries.
            var hitCount = Physics.RaycastNonAlloc(fromPosition, delta.normalized, raycastHitBuffer, delta.magnitude, layerMask);
            // Doubles and retries until some hits fit, so the ref buffer stays large for later
            // calls. Example: 4 slots all filled becomes 8 and the cast repeats. A zero-length
            // buffer returns 0 with any hit count, so it never grows.
            if(increaseBufferInCaseOfConflict && hitCount > 0 && hitCount == raycastHitBuffer.Length) {
                Array.Resize(ref raycastHitBuffer, hitCount * 2);
                // The retry uses the default flag, so it keeps doubling until the count is below
                // the length.
                return RaycastNonAlloc(fromPosition, toPosition, ref raycastHitBuffer, layerMask);
            }
            return hitCount;
        }

        /// <summary>
        /// Returns 0..length-1 ordered by comparison, leaving the data being compared untouched.
        /// Array.Sort is unstable, so equal items may come in any order.
        /// </summary>
        public static Int32[] SortArrayIndexes(Int32 length, Comparison<Int32> comparison) {
            var indexes = new Int32[length];
            for(var i = 0; i < indexes.Length; ++i)
                indexes[i] = i;
            Array.Sort(indexes, comparison);
            return indexes;
        }
    }
}
