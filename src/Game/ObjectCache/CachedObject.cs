/*
 * Pools scene instances of prefabs. A Cache hands out CachedObject components, creating a new
 * instance from its prefab when it has none to reuse, and takes them back when they deactivate.
 * TryActivate retains an instance and activates it. Activate positions the instance, enables its
 * GameObject and notifies registered delegates. Deactivate disables it and hands it back to
 * ParentCache, so ParentCache must be set first; the caches here set it when they instantiate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.ObjectCache
{
    public class CachedObject : MonoBehaviour
    {
        public abstract class Cache
        {
            protected GameObject Prefab;

            public abstract void Deactivated(CachedObject obj);

            public abstract CachedObject TryRetainObject();

            protected Cache(GameObject prefab)
            {
                Prefab = prefab;
            }

            /// <summary>
            /// Returns null when the subclass has nothing to hand out. Otherwise it returns the
            /// instance already enabled, with its delegates notified.
            /// </summary>
            public CachedObject TryActivate()
            {
                CachedObject instance = TryRetainObject();
                if (instance == null) return null;

                instance.Activate();
                return instance;
            }

            protected CachedObject InstantiateCachedObject()
            {
                return Instantiate(Prefab).GetComponent<CachedObject>();
            }
        }

        public class StackCache : Cache
        {
            private readonly Stack<CachedObject> _instances;

            public StackCache(GameObject prefab)
                : base(prefab)
            {
                _instances = new Stack<CachedObject>();
            }

            public override void Deactivated(CachedObject obj)
            {
                _instances.Push(obj);
            }

            /// <summary>
            /// Only a freshly instantiated object gets ParentCache set here; popped objects already
            /// carry it from when they were created.
            /// </summary>
            public override CachedObject TryRetainObject()
            {
                if (_instances.Count == 0)
                {
                    CachedObject obj = InstantiateCachedObject();
                    obj.ParentCache = this;

                    return obj;
                }
                return _instances.Pop();
            }
        }

        private int _delegateCount;
        private ICachedObjectDelegate[] _delegates;

        /// <summary>
        /// Subclasses can override this to pick another pooling strategy. ObjectCacheManager calls
        /// it on the prefab's own component, once per prefab.
        /// </summary>
        public virtual Cache CreateCache(GameObject prefab)
        {
            return new StackCache(prefab);
        }

        public Cache ParentCache { get; set; }

        /// <summary>
        /// Hides the inherited transform with a value cached in Awake. The Activate overloads use
        /// it, so they rely on Awake having run.
        /// </summary>
        public Transform transform { get; private set; }

        /// <summary>
        /// The overloads chain in this order: rotation, then position, then enabling and delegate
        /// notification.
        /// </summary>
        public virtual void Activate(Vector3 pos, Quaternion rot)
        {
            transform.localRotation = rot;
            Activate(pos);
        }

        public virtual void Activate(Vector3 pos)
        {
            transform.localPosition = pos;
            Activate();
        }

        public virtual void Activate()
        {
            gameObject.SetActive(true);
            Activated();
        }

        protected void Activated()
        {
            for (int i = 0; i < _delegateCount; i++)
            {
                _delegates[i].OnActivate();
            }
        }

        /// <summary>
        /// The activeSelf check keeps a second call from pushing the same object into a stack cache
        /// twice.
        /// </summary>
        public virtual void Deactivate()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                ParentCache.Deactivated(this);
            }
        }

        /// <summary>
        /// Grows to two slots past the current count. An empty list gets length 2, and the third
        /// add resizes it to 4.
        /// </summary>
        public void AddDelegate(ICachedObjectDelegate newDelegate)
        {
            if (_delegates == null || _delegates.Length <= _delegateCount)
            {
                Array.Resize(ref _delegates, _delegateCount + 2);
            }

            _delegates[_delegateCount++] = newDelegate;
        }

        /// <summary>
        /// Moves the last delegate into the freed slot, so order is not kept. Only the first match
        /// is removed.
        /// </summary>
        public void RemoveDelegate(ICachedObjectDelegate removedDelegate)
        {
            for (int i = 0; i < _delegateCount; i++)
            {
                if (_delegates[i] == removedDelegate)
                {
                    _delegates[i] = _delegates[--_delegateCount];
                    _delegates[_delegateCount] = null;
                    break;
                }
            }
        }

        public virtual bool CanBeUsed()
        {
            return true;
        }

        protected virtual void Awake()
        {
            transform = GetComponent<Transform>();
        }

        protected virtual void OnDestroy()
        {
            _delegateCount = 0;
            _delegates = null;
        }
    }
}
