/*
 * Per-caller handle on a shared load request: it forwards progress, priority, loaded state and the
 * asset from the request. On completion OnLoaded fires first, then the handler given to the
 * constructor, and both are cleared so a later call finds nothing left to invoke. Release only
 * unsubscribes from the request; TryCallLoaded can still fire any handlers not yet cleared.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core
{
    public class ResourceHolder : Holder
    {
        private Action<ResourceHolder, UnityEngine.Object> _loaded;

        public event Action<ResourceHolder, UnityEngine.Object> OnLoaded;
        public float Progress { get { return _req.Progress; } }
        public int Priority
        {
            get { return _req.Priority;}
            set
            {
                if (_req != null)
                {
                    _req.Priority = value;
                }
            }
        }
        public UnityEngine.Object Resource { get { return _req.Resource; } }

        public bool IsLoaded { get { return _req.IsLoaded; } }

        private readonly IResourceLoadRequest _req;

        public ResourceHolder(IResourceLoadRequest req, Action<ResourceHolder, UnityEngine.Object> loaded)
        {
            _req = req;
            _req.OnResourceLoaded += OnLoadedCallback;
            _loaded = loaded;
        }

        void OnLoadedCallback()
        {
            OnLoaded.SafeInvoke(this, _req.Resource);
            _loaded.SafeInvoke(this, _req.Resource);
            OnLoaded = null;
            _loaded = null;
        }

        public override void Release()
        {
            _req.OnResourceLoaded -= OnLoadedCallback;

            base.Release();
        }

        public bool TryCallLoaded()
        {
            if (_req.IsLoaded)
            {
                OnLoadedCallback();
                return true;
            }
            return false;
        }
    }
}
