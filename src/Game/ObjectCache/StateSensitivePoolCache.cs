/*
 * Holds a preallocated pool of instances and can grow it when every instance is busy. Whether an
 * instance is free is decided by its CanBeUsed, not by deactivation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.ObjectCache
{
    public class StateSensitivePoolCache : CachedObject.Cache
    {
        private readonly List<CachedObject> _pool;
        private readonly bool _autoExpand;

        public StateSensitivePoolCache(GameObject prefab, int poolSize, bool autoExpand)
            : base(prefab)
        {
            _autoExpand = autoExpand;
            _pool = new List<CachedObject>();

            for (int i = 0; i != poolSize; ++i)
            {
                var cachedObject = InstantiateCachedObject();
                cachedObject.ParentCache = this;
                _pool.Add(cachedObject);
            }
        }

        /// <summary>
        /// Empty because objects never leave the pool list; they are found again through CanBeUsed.
        /// </summary>
        public override void Deactivated(CachedObject obj)
        {
        }

        public override CachedObject TryRetainObject()
        {
            CachedObject obj = null;

            int i;
            for (i = 0; i < _pool.Count; ++i)
            {
                var cachedObject = _pool[i];
                if (!cachedObject.CanBeUsed())
                    continue;

                obj = cachedObject;
                break;
            }               

            // With no usable object and autoExpand off, this returns null and TryActivate
            // activates nothing.
            if (obj == null)
            {
                if (_autoExpand)
                {
                    obj = InstantiateCachedObject();
                    obj.ParentCache = this;
                    Debug.Log("Expanding cache [" + Prefab.GetInstanceID() + "]");
                    _pool.Add(obj);
                }
                return obj;
            }

            // Swaps the chosen object to the end, so the next scan from the front reaches it last.
            // For example, a pool of A, B, C with B usable becomes A, C, B.
            _pool[i] = _pool[_pool.Count - 1];
            _pool[_pool.Count - 1] = obj;

            return obj;
        }
    }
}
