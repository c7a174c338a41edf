/*
 * A lazily created singleton that maps each prefab to one shared cache. The cache is built by the
 * prefab's own CachedObject component.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace Game.ObjectCache
{
    public class ObjectCacheManager :
        MonoBehaviour
    {
        private static ObjectCacheManager _instance;

        private Dictionary<GameObject, CachedObject.Cache> _cacheMap;

        public static ObjectCacheManager instance
        {
            get
            {
                // The first access creates a host GameObject and the map. isExists lets callers
                // check for the manager without creating one.
                if (_instance == null)
                {
                    _instance = new GameObject("ObjectCacheManager").AddComponent<ObjectCacheManager>();
                    _instance.Init();
                }
                return _instance;
            }
        }

        public static bool isExists { get { return _instance != null; } }

        public CachedObject.Cache GetCache(GameObject prefab)
        {
            CachedObject.Cache cache;
            if (_cacheMap.TryGetValue(prefab, out cache))
                return cache;
            var cachedObject = prefab.GetComponent<CachedObject>();
            // A plain reference test that bypasses Unity's overloaded equality. Prefabs without
            // the component return null and are not stored, so every such call repeats the lookup.
            if (!Object.ReferenceEquals(cachedObject, null))
            {
                cache = cachedObject.CreateCache(prefab);
                _cacheMap.Add(prefab, cache);

                return cache;
            }

            return null;
        }

        private void Init()
        {
            _cacheMap = new Dictionary<GameObject, CachedObject.Cache>();
        }

        void OnDestroy()
        {
            // Clearing the static lets the next access build a fresh manager.
            _instance = null;
        }
    }
}
