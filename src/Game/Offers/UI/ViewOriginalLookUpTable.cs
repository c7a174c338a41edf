/*
 * Inspector-filled table mapping offer template strings to prefabs; OffersView loads it from
 * Resources and skips offers with no match.
 */
using System;
using UnityEngine;

namespace Game.Offers.UI
{
    public class ViewOriginalLookUpTable : MonoBehaviour
    {
        [SerializeField] private LookUpVector[] _lookUpTable;

        /// <summary>
        /// Linear search with exact matching; on duplicates the first entry wins, and an unknown
        /// template returns null.
        /// </summary>
        public UnityEngine.Object GetOriginal(string template)
        {
            var count = _lookUpTable.Length;
            for (var i = 0; i < count; ++i)
            {
                var vector = _lookUpTable[i];
                if (vector.Template == template) return vector.Original;
            }

            return null;
        }

        [Serializable]
        private class LookUpVector
        {
            public string Template;
            public UnityEngine.Object Original;
        }
    }
}
