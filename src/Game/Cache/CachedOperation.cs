using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Logs;
using Scripts.Utils;
using UnityEngine;

namespace Game.Cache
{
    /// <summary>
    /// Caches one server result for a fixed time and merges concurrent callers onto a single
    /// in-flight request; every caller is answered once when that request finishes.
    /// </summary>
    public abstract class CachedOperation<TData> where TData : class
    {
        /// <summary>
        /// Keyed by delegate, so retaining twice with the same callback before dispatch keeps one
        /// entry and the callback fires once.
        /// </summary>
        private readonly Dictionary<Action<TData, ErrorData>, Holder> _callbacks = new Dictionary<Action<TData, ErrorData>, Holder>();

        private TData _cached;
        /// <summary>
        /// Starts at default(DateTime), so the cache counts as expired until the first result
        /// arrives.
        /// </summary>
        private DateTime _cacheTimestamp;

        private readonly TimeSpan _cacheExpiration;

        private bool _requestActive;
        private bool _firstFrameOfOperation;

        private readonly SubLogger _logger;

        protected CachedOperation(TimeSpan cacheExpiration)
        {
            _cacheExpiration = cacheExpiration;
            _logger = LoggersRepository.Get(GetType());
        }

        public bool HasValidCache()
        {
            var now = DateTime.Now;
            // Local wall-clock time; a clock change can shorten or stretch the expiry.
            return now - _cacheTimestamp < _cacheExpiration;
        }

        public bool TryRetainCache(out TData cache)
        {
            if (!HasValidCache())
            {
                cache = null;
                return false;
            }

            cache = _cached;
            return true;
        }

        public TData RetainCache()
        {
            // Unlike TryRetainCache, a cached null and an expired cache both come back as null
            // here.
            return HasValidCache() ? _cached : null;
        }

        public Holder Retain(Action<TData, ErrorData> callback)
        {
            var hasValidCache = HasValidCache();
            if (hasValidCache)
            {
                // The answer goes out on the next frame rather than now, so the caller gets its
                // holder back before the callback runs.
                _callbacks[callback] = new SimpleHolder();
                DispatchResultOnNextFrame(_cached, null);
                return _callbacks[callback];
            }

            return PerformRequest(callback);
        }

        public Holder Retain(Action<TData> callback, ErrorCallback errorCallback)
        {
            // Adapts the two-callback style: an error goes only to errorCallback and data only to
            // callback, never both.
            return Retain((data, error) =>
            {
                if (error != null)
                {
                    errorCallback(error.Code, error.Error, error.Message);
                }
                else
                {
                    callback(data);
                }
            });
        }

        /// <summary>
        /// Sometimes we don't need to reduce number of requests or we are running our of requests to call in the short time.
        /// In such cases we still can call this method manually to keep the cache updated.
        /// For example when we complete battle and get updated player state.
        /// </summary>
        /// <param name="data"></param>
        public void ForceUpdateCache(TData data)
        {
            UpdateCache(data);
        }

        /// <summary>
        /// Invalidates cache for the operation
        /// </summary>
        public void ForceRemoveCache()
        {
            _cached = null;
            // Resetting the timestamp to default makes HasValidCache false on the next call.
            _cacheTimestamp = default(DateTime);
        }

        private Holder PerformRequest(Action<TData, ErrorData> callback)
        {
            // Return new holder if another request is in flight so all callback are guaranteed to be got notified and removed
            // Only the first single holder is kept by fields so once the first callback gets dispatch, the initiating service 
            // is free to request other things even if the callback hasn't been removed yet
            if (_requestActive)
            {
                Holder h = new SimpleHolder();
                _callbacks[callback] = h;
                return h;
            }

            _requestActive = true;

            var canRunSync = CanRunSync();
            if (canRunSync)
            {
                var runSynch = PerformRequestSync(out var result, out var error);
                // If the sync attempt returns false, the code falls through to the async path, and
                // _requestActive stays set.
                if (runSynch)
                {
                    _callbacks[callback] = new SimpleHolder();
                    DispatchResultOnNextFrame(result, error);
                    return _callbacks[callback];
                }
            }

            // While this flag is set, a result that comes back synchronously inside
            // PerformRequestAsync is deferred to the next frame, so the holder is stored in
            // _callbacks before ApplyResult clears the dictionary.
            _firstFrameOfOperation = true;
            _callbacks[callback] = PerformRequestAsync(OnAsyncOperationSuccessCallback, OnAsyncOperationErrorCallback);
            _firstFrameOfOperation = false;
            return _callbacks[callback];
        }

        private void DispatchResultOnNextFrame(TData result, ErrorData error)
        {
            ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
            {
                if (error != null)
                {
                    OnError(error);
                }
                else
                {
                    OnSuccess(result);
                }
            });
        }

        protected virtual Holder PerformRequestAsync(Action<TData> onSuccess, ErrorCallback onError)
        {
            // The default acts as an async call that succeeds at once with null, which then gets
            // cached.
            onSuccess(null);
            return new SimpleHolder();
        }

        protected virtual bool CanRunSync()
        {
            return false;
        }

        protected virtual bool PerformRequestSync(out TData result, out ErrorData error)
        {
            result = null;
            error = null;

            return false;
        }

        private void OnAsyncOperationSuccessCallback(TData result)
        {
            if (_firstFrameOfOperation)
            {
                DispatchResultOnNextFrame(result, null);
            }
            else
            {
                OnSuccess(result);
            }
        }

        private void OnAsyncOperationErrorCallback(int i, ResponseError responseError, ErrorMessage errorMessage)
        {
            if (_firstFrameOfOperation)
            {
                DispatchResultOnNextFrame(null, new ErrorData(i, responseError, errorMessage));
            }
            else
            {
                OnError(new ErrorData(i, responseError, errorMessage));
            }
        }

        private void OnSuccess(TData result)
        {
            ApplyResult(result, null);
        }

        private void OnError(ErrorData error)
        {
            ApplyResult(null, error);
        }

        private void ApplyResult(TData result, ErrorData error)
        {
            _requestActive = false;

            // An error leaves the cache as it is, and replaying the still-valid cache does not
            // refresh the timestamp.
            if (error == null && !(ReferenceEquals(result, _cached) && HasValidCache()))
            {
                UpdateCache(result);
            }

            // Callbacks whose holder fails SafeCheck are dropped without being called; the list is
            // copied first so callbacks can call Retain again while the dictionary is being
            // cleared.
            var callbacksCopy = _callbacks
                .Select(callback => new {callback, holder = callback.Value})
                .Where(a => a.holder.SafeCheck())
                .Select(a => a.callback.Key)
                .ToList();
            _callbacks.Clear();

            foreach (var callback in callbacksCopy)
            {
                callback.SafeInvoke(error == null ? _cached : null, error);
            }
        }

        private void UpdateCache(TData data)
        {
            _cached = data;
            _cacheTimestamp = DateTime.Now;
        }
    }
}
