/*
 * Loads Unity Resources assets asynchronously with one shared request per path and unloads those
 * no longer referenced. LoadAsync records the referring GameObject; the first request for a path
 * creates and queues a ResourceRequestWrapper, and repeat requests get a new ResourceHolder on the
 * existing wrapper, which DoUpdate polls until the asset is loaded. Each DoUpdate starts queued
 * loads up to the concurrency limit, and an unload requested through UnloadAllUnused waits until
 * no load is running, then runs before any new load starts. Completions reach holders through
 * AsyncLoad coroutines, at most one between two DoUpdate calls.
 */
using System;
using System.Collections.Generic;
using Game.Common;
using UnityEngine;
using Scripts.Utils;

namespace Game.Core
{
    /// <summary>
    /// Represents a load that may not have started yet: a priority set early is remembered and
    /// applied once AssignRequest supplies the Unity operation, and progress reads 0 until then.
    /// </summary>
    public class ResourceRequestWrapper : IResourceLoadRequest
    {
        private AsyncOperation _req;
        private bool _isLoaded;
        private int? _pendingPriority;

        public event Action OnResourceLoaded;

        void LoadedCallback()
        {
            _isLoaded = true;
            OnResourceLoaded.SafeInvoke();
        }

        /// <summary>
        /// The completion callback is handed out rather than hooked to the operation; the service
        /// calls it from AsyncLoad after the operation finishes, and only then does IsLoaded become
        /// true.
        /// </summary>
        public void AssignRequest(AsyncOperation req, out Action loaded)
        {
            loaded = LoadedCallback;
            _req = req;
            if (_pendingPriority.HasValue && _req != null)
            {
                _req.priority = _pendingPriority.Value;
            }
        }

        public bool IsLoaded { get { return _isLoaded; } }

        public float Progress { get { return _req != null ? _req.progress : 0f; } }

        public int Priority
        {
            get { return _req != null ? _req.priority : (_pendingPriority ?? 0); }
            set
            {
                _pendingPriority = value;
                if (_req != null)
                {
                    _req.priority = value;
                }
            }
        }

        /// <summary>
        /// Null until a request is assigned, and for any operation type other than ResourceRequest
        /// or AssetBundleRequest.
        /// </summary>
        public UnityEngine.Object Resource
        {
            get
            {
                if(_req is ResourceRequest)
                {
                    return (_req as ResourceRequest).asset;
                }
                if(_req is AssetBundleRequest)
                {
                    return (_req as AssetBundleRequest).asset;
                }
                return null;
            }
        }
    }

    public class ResourcesService : Service, IUpdatable
    {
        public bool OnlySyncOperations
        {
            // _syncForced wins whenever it has a value; only a null value falls back to whether
            // the core game UI is present.
            get { return _syncForced ?? MenuContext.CoreGameUI.IsPresent; }
        }

        public bool UnloadInProcess
        {
            get { return _unloading != null; }
        }

        private readonly Logger _logger = new Logger();
        
        private readonly Dictionary<string, List<GameObject>> _resourcesLinks = new Dictionary<string, List<GameObject>>();
        private readonly Dictionary<string, ResourceRequestWrapper> _loadRequests = new Dictionary<string, ResourceRequestWrapper>();
        /// <summary>
        /// Paths queued but not started, in request order; entries in the next list have started
        /// but their completion has not yet been delivered by AsyncLoad.
        /// </summary>
        private readonly List<KeyValuePair<ResourceRequestWrapper, string>> _wrappersToLoad = new List<KeyValuePair<ResourceRequestWrapper, string>>();
        private readonly List<KeyValuePair<ResourceRequestWrapper, string>> _wrappersLoadInProgress = new List<KeyValuePair<ResourceRequestWrapper, string>>();
        /// <summary>
        /// Holders created on an already existing wrapper; DoUpdate retries TryCallLoaded on each
        /// until the shared asset is loaded.
        /// </summary>
        private readonly List<ResourceHolder> _fireLoadedResources = new List<ResourceHolder>();

        private bool _needUnload = false;
        private AsyncOperation _unloading;
        /// <summary>
        /// Set by the first AsyncLoad that delivers a completion and reset at the end of DoUpdate,
        /// so other finished loads wait for a later frame.
        /// </summary>
        private bool _objectAwaked = false;

        private int _simultaneouslyLoadedResourcesCount = 1;
        private bool? _syncForced = true;

        public event Action OnUnloadFinished;
        
        public ResourcesService()
        {}

        public override void Begin()
        {
            UpdateQueue.AddToUpdateQueue(this);
        }

        public override void End()
        {
            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        public IUpdatable next { get; set; }
        public IUpdatable prev { get; set; }
        public void DoUpdate()
        {
            if (_fireLoadedResources.Count > 0)
            {
                // Removes each holder whose TryCallLoaded returned true, meaning its shared asset
                // was already loaded; the rest stay for the next update.
                _fireLoadedResources.RemoveAll((res) => res.TryCallLoaded());
            }

            if (_unloading != null)
            {
                if (_unloading.isDone)
                {
                    _unloading = null;
                    OnUnloadFinished.SafeInvoke();
                }
                else
                {
                    // Returning here also skips the reset of _objectAwaked, so no more than one
                    // load completion is delivered while the unload operation runs.
                    return;
                }
            }

            if (_needUnload)
            {
                // The unload waits for running loads to be delivered, and while _needUnload is set
                // no new loads are started.
                if (_wrappersLoadInProgress.Count == 0)
                {
                    Unload();
                }
            }
            else if (_wrappersToLoad.Count > 0)
            {
                // Fills up to the limit but never beyond the queue. Example: limit 1, three
                // queued, none running gives 1; on the next update with one running it gives 0.
                // Limit 4, two queued, one running gives min(4,2)-1 = 1.
                int toStart = Mathf.Max(Mathf.Min(_simultaneouslyLoadedResourcesCount, _wrappersToLoad.Count) - _wrappersLoadInProgress.Count, 0);
                for (int i = 0; i < toStart; i++)
                {
                    var load = Resources.LoadAsync(_wrappersToLoad[i].Value);

                    Action loaded;
                    _wrappersToLoad[i].Key.AssignRequest(load, out loaded);

                    ApplicationContext.CoroutineRunner.Start(AsyncLoad(load, loaded, _wrappersToLoad[i]));
                    _wrappersLoadInProgress.Add(_wrappersToLoad[i]);
                }
                // Started entries are always the first toStart items, so removing that prefix
                // keeps the remaining queue in order.
                _wrappersToLoad.RemoveRange(0, toStart);
            }

            _objectAwaked = false;
        }

        private void Unload()
        {
            List<string> toRemove = new List<string>();
            foreach (var e in _resourcesLinks)
            {
                List<GameObject> l = e.Value;
                // Unity's overloaded equality treats destroyed GameObjects as null, so referers
                // destroyed since loading are pruned too; a path left with no referers is
                // forgotten.
                l.RemoveAll(go => go == null);
                if (l.Count == 0)
                {
                    toRemove.Add(e.Key);
                }
            }
            for (int i = 0; i < toRemove.Count; i++)
            {
                UnloadUnusedResource(toRemove[i]);
            }
            toRemove.Clear();

            _unloading = Resources.UnloadUnusedAssets();
               
            _needUnload = false;
        }

        /// <summary>
        /// Synchronous and untracked: the path gets no referer entry and no wrapper, so Unload
        /// never considers it.
        /// </summary>
        public UnityEngine.Object Load(string path)
        {
            var asset = Resources.Load<UnityEngine.Object>(path);
            return asset;
        }

        /// <summary>
        /// Example: the first call for a path queues a new wrapper; a second call for the same path
        /// shares that wrapper and its holder is polled in DoUpdate. The referer is added on both
        /// calls, and a null referer is pruned at the next Unload.
        /// </summary>
        public ResourceHolder LoadAsync(string path, Action<ResourceHolder, UnityEngine.Object> onLoadedHandler, GameObject referer)
        {
            List<GameObject> links;
            if (!_resourcesLinks.TryGetValue(path, out links))
            {
                links = new List<GameObject>();
                _resourcesLinks[path] = links;
            }

            ResourceRequestWrapper custReq;
            ResourceHolder holder = null;
            if (!_loadRequests.TryGetValue(path, out custReq))
            {
                custReq = new ResourceRequestWrapper();
                _loadRequests[path] = custReq;
                _wrappersToLoad.Add(new KeyValuePair<ResourceRequestWrapper, string>(custReq, path));
                holder = new ResourceHolder(custReq, onLoadedHandler);
            }
            else
            {
                holder = new ResourceHolder(custReq, onLoadedHandler);
                _fireLoadedResources.Add(holder);
            }
            links.Add(referer);
            return holder;
        }

        private System.Collections.IEnumerator AsyncLoad(AsyncOperation op, Action loaded,KeyValuePair<ResourceRequestWrapper, string> wrapper)
        {
            yield return op;
            // Waits while another completion has already been delivered since the last DoUpdate,
            // spreading completions across frames.
            while (_objectAwaked)
            {
                yield return new WaitForEndOfFrame();
            }

            _objectAwaked = true;
            // Leaving the in-progress list before the callback lets DoUpdate start the next queued
            // load and lets a pending unload proceed.
            _wrappersLoadInProgress.Remove(wrapper);

            loaded.SafeInvoke();
        }
    
        /// <summary>
        /// Calls done once the pending unload of unused resources has finished.
        /// </summary>
        public void WaitForUnload(Action done)
        {
            ApplicationContext.CoroutineRunner.Start(WaitForUnloadCoroutine(done));
        }

        private System.Collections.IEnumerator WaitForUnloadCoroutine(Action done)
        {
            // First waits for the requested unload to begin, which DoUpdate does only once no load
            // is in progress, then for the unload operation itself.
            while (_needUnload)
            {
                yield return new WaitForEndOfFrame();
            }

            if (_unloading != null)
            {
                yield return _unloading;
            }

            done.SafeInvoke();
        }

        public void UnloadAllUnused()
        {
            _needUnload = true;
        }

        void UnloadUnusedResource(string path)
        {
            _resourcesLinks.Remove(path);
            _loadRequests.Remove(path);
            // A queued but unstarted load for the path is dropped too; a later LoadAsync for it
            // creates a fresh wrapper.
            _wrappersToLoad.RemoveAll((vv) => vv.Value == path);
        }

        private class Logger
        {
            /// <summary>
            /// Conditional methods: calls to them are removed unless RESOURCE_SYSTEM_LOGS_ENABLED
            /// is defined, and the bodies are empty.
            /// </summary>
            [System.Diagnostics.Conditional("RESOURCE_SYSTEM_LOGS_ENABLED")]
            public void Log(string data)
            {
            }

            [System.Diagnostics.Conditional("RESOURCE_SYSTEM_LOGS_ENABLED")]
            public void LogFormat(string message, params object[] args)
            {
            }
        }
    }
}
