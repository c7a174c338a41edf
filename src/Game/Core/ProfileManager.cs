/*
 * Caches player profiles by id and loads missing ones from the server in batches of up to 50 ids,
 * serving one request at a time and queueing the rest. GetPlayerProfiles drops empty ids and
 * removes duplicates. If the call is not forced and every id is cached and ready, it answers
 * straight away. Otherwise it builds a ReqInfo and either starts it or queues it. Loading first
 * evicts dirty profiles and works out which ids to fetch, then DoRequest and OnProfilesReceived
 * page through them, storing each batch and announcing it by mail. When loading finishes, the
 * result is delivered, queued requests that the cache can now answer are served, and the first one
 * it can't answer is launched. Begin must run first because it creates the cache and the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BattleMechs.Client.Api.V1.Clans;
using Scripts.Utils;
using Game.Mail;

namespace Game.Core
{
    public class ProfileManager : Service
    {
        public const int PLAYER_PROFILE_LIFE_TIME = 60;

        /// <summary>
        /// Upper bound on ids sent in one server request. DoRequest slices the missing ids into
        /// windows of this size.
        /// </summary>
        public const int PLAYER_IDS_PER_REQUEST = 50;

        public delegate void OnSuccess(Holder holder, Dictionary<string, PlayerProfile> profiles);

        public delegate void OnFailure(Holder holder, GetPlayerProfilesFailReason reason);

        /// <summary>
        /// Cache keyed by player id. Wrappers report readiness and dirtiness, and these decide
        /// cache hits and evictions.
        /// </summary>
        private Dictionary<string, PlayerProfileWrapper> _profiles;

        /// <summary>
        /// Server request currently in flight. It is cleared in the completion callback and stopped
        /// on cancel.
        /// </summary>
        private GetPlayersInfoRequest _request;

        /// <summary>
        /// The request being served, or null when idle. A non-null value makes new calls queue
        /// instead of launching.
        /// </summary>
        private ReqInfo _reqInfo;

        /// <summary>
        /// Requests waiting behind _reqInfo, in arrival order.
        /// </summary>
        private Queue<ReqInfo> _reqInfoQueue;

        public ProfileManager()
        {
        }

        public void GetPlayerProfiles(List<string> ids, OnSuccess onSuccess, OnFailure onFailure, bool forced = false)
        {
            Holder holder = null;
            GetPlayerProfiles(ids, onSuccess, onFailure, ref holder, forced);
        }

        public void GetPlayerProfiles(List<string> ids, OnSuccess onSuccess, OnFailure onFailure, ref Holder holder,
            bool forced = false)
        {
            GetPlayerProfilesFailReason? rejectionReason;
            // Rejected input is reported synchronously with a null holder, and no request is
            // created. The check also mutates the caller's list by removing null or empty ids.
            if (!CheckInputsAndTrimEmpty(ids, out rejectionReason))
            {
                var failReason = rejectionReason.Value;
                if (onFailure != null)
                {
                    onFailure(null, failReason);
                }

                return;
            }

            int removed;
            // Duplicates go through a HashSet, so the order of the resulting list is not kept.
            ids = Dedupe(ids, out removed);

            if (!forced)
            {
                // A full cache hit answers synchronously with a null holder, and the ref holder is
                // left untouched.
                var fetchResult = Fetch(ids);
                if (fetchResult != null)
                {
                    if (onSuccess != null)
                    {
                        onSuccess(null, fetchResult);
                    }

                    return;
                }
            }

            var reqInfo = new ReqInfo
            {
                ids = ids,
                missing = null,
                loaded = 0,
                onSuccess = onSuccess,
                onFailure = onFailure,
                status = ReqInfo.Status.CREATED,
                holder = (holder = new SimpleHolder()),
                forced = forced
            };

            // Only one request runs at a time. Later requests wait until OnProfilesLoadingFinished
            // picks them up.
            if (_reqInfo == null)
            {
                _reqInfo = reqInfo;
                LaunchProfilesLoading();
            }
            else
            {
                _reqInfoQueue.Enqueue(reqInfo);
            }
        }

        public void GetPlayerProfile(string id, OnSuccess onSuccess, OnFailure onFailure, bool forced = false)
        {
            Holder holder = null;
            GetPlayerProfile(id, onSuccess, onFailure, ref holder, forced);
        }

        public void GetPlayerProfile(string id, OnSuccess onSuccess, OnFailure onFailure, ref Holder holder,
            bool forced = false)
        {
            var ids = new List<string>();
            ids.Add(id);
            GetPlayerProfiles(ids, onSuccess, onFailure, ref holder, forced);
        }

        public override void Begin()
        {
            _profiles = new Dictionary<string, PlayerProfileWrapper>();
            _reqInfoQueue = new Queue<ReqInfo>();
        }

        public override void End()
        {
            CancelProfilesLoading();
            _profiles = null;
            _reqInfoQueue = null;
        }

        protected virtual GetPlayersInfoRequest CreateRequest(List<string> ids,
            Game.Requests.Request<GetPlayersInfoRequest>.OnSuccess onSuccess)
        {
            return new GetPlayersInfoRequest(ids, onSuccess);
        }

        private void LaunchProfilesLoading()
        {
            // Stops a request that is already active from being launched twice.
            if (_reqInfo == null || _reqInfo.status == ReqInfo.Status.ACTIVE)
            {
                return;
            }

            RemoveDirtyProfiles();

            // Forced requests drop their cached entries so that every id is fetched again, not
            // just the missing ones.
            if (_reqInfo.forced)
            {
                RemoveProfiles(_reqInfo.ids);
            }

            _reqInfo.status = ReqInfo.Status.ACTIVE;
            // The list of ids to fetch is fixed at launch. The loaded count indexes into it across
            // batches.
            _reqInfo.missing = _reqInfo.forced ? new List<string>(_reqInfo.ids) : GetMissing(_reqInfo.ids);

            DoRequest();
        }

        private void CancelProfilesLoading()
        {
            if (_reqInfo == null || _reqInfo.status != ReqInfo.Status.ACTIVE)
            {
                return;
            }

            Game.Requests.Request.Stop(ref _request);
            _reqInfo.status = ReqInfo.Status.CLOSED;
            _reqInfo = null;
        }

        private void DoRequest()
        {
            int start = _reqInfo.loaded;
            // For example, 120 missing ids give the ranges 0–50, 50–50 and 100–20. If nothing is
            // missing, step is 0 and a request with no ids is still made.
            int step = Math.Min(_reqInfo.missing.Count - _reqInfo.loaded, PLAYER_IDS_PER_REQUEST);
            var ids = _reqInfo.missing.GetRange(start, step);

            // The batch size is remembered so that the reply advances loaded by the number of ids
            // asked for, not by the number of profiles returned.
            _reqInfo.requested = step;

            _request = CreateRequest(ids, delegate(GetPlayersInfoRequest sender)
            {
                _request = null;
                // A null player list is treated as empty. Ids that got no profile show up later as
                // placeholders in GetProfiles.
                OnProfilesReceived(sender.Response.Players ?? new List<PlayerProfile>());
            });

            _request.Start();
        }

        private bool CheckInputsAndTrimEmpty(List<string> ids, out GetPlayerProfilesFailReason? rejectionReason)
        {
            if (ids == null)
            {
                rejectionReason = GetPlayerProfilesFailReason.PLAYER_IDS_LIST_IS_NULL;
                return false;
            }

            // An input that only held null or empty ids is reported as PLAYER_ID_IS_NULL, not as
            // an empty list.
            ids.RemoveAll(string.IsNullOrEmpty);
            if (ids.Count == 0)
            {
                rejectionReason = GetPlayerProfilesFailReason.PLAYER_ID_IS_NULL;
                return false;
            }

            rejectionReason = null;
            return true;
        }

        private Dictionary<string, PlayerProfile> Fetch(List<string> ids)
        {
            var result = new Dictionary<string, PlayerProfile>();
            for (int i = 0; i < ids.Count; ++i)
            {
                var id = ids[i];
                var profile = GetProfileByPlayerId(id);
                // All or nothing: one id that is missing or not ready makes the whole lookup
                // return null, so partial hits always go to the network.
                if (profile != null && profile.IsReady())
                {
                    result.Add(id, profile.PlayerProfile);
                }
                else
                {
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Every requested id gets an entry. An id without a cached profile gets a placeholder that
        /// only carries its Id.
        /// </summary>
        private Dictionary<string, PlayerProfile> GetProfiles(List<string> ids)
        {
            var missing = new List<string>();
            var profiles = new Dictionary<string, PlayerProfile>();

            ids.ForEach(id =>
            {
                var profile = GetProfileByPlayerId(id);
                var internalProfile = profile != null ? profile.PlayerProfile : null;
                if (internalProfile == null)
                {
                    internalProfile = new PlayerProfile
                    {
                        Player = new BattleMechs.Client.Api.V1.Players.Player
                        {
                            Id = id
                        }
                    };

                    missing.Add(id);
                }

                profiles.Add(id, internalProfile);
            });

            return profiles;
        }

        private PlayerProfileWrapper GetProfileByPlayerId(string id)
        {
            PlayerProfileWrapper profile;
            _profiles.TryGetValue(id, out profile);
            return profile;
        }

        private List<string> GetMissing(List<string> ids)
        {
            return ids.FindAll(id => !_profiles.ContainsKey(id));
        }

        private void SetProfiles(List<PlayerProfile> profiles)
        {
            // Each profile is stored under its own player id, overwriting any earlier wrapper. The
            // mail message carries only this batch.
            profiles.ForEach(profile => { _profiles[profile.Player.Id] = new PlayerProfileWrapper(profile); });
            MailMessenger.AddMessageToInbox(new PlayerProfilesUpdated(profiles));
        }

        private void RemoveDirtyProfiles()
        {
            int removed = 0;
            // Iterates over a copy of the keys, because removing entries while enumerating the
            // dictionary would throw.
            new List<string>(_profiles.Keys).ForEach(id =>
            {
                var profile = _profiles[id];
                if (profile.IsDirty())
                {
                    _profiles.Remove(id);
                    ++removed;
                }
            });
        }

        private void RemoveProfiles(List<string> ids)
        {
            ids.ForEach(id =>
            {
                if (_profiles.ContainsKey(id))
                {
                    _profiles.Remove(id);
                }
            });
        }

        private List<string> Dedupe(List<string> ids, out int removed)
        {
            var hashSet = new HashSet<string>(ids);
            removed = ids.Count - hashSet.Count;
            return new List<string>(hashSet);
        }

        private void DispatchResult(OnSuccess onSuccess, Holder holder, Dictionary<string, PlayerProfile> profiles)
        {
            if (onSuccess == null)
            {
                return;
            }

            // Exceptions from the callback are swallowed, so a failing subscriber cannot stop the
            // queue from moving on.
            try
            {
                onSuccess(holder, profiles);
            }
            catch (Exception)
            {
            }
        }

        private void OnProfilesReceived(List<PlayerProfile> profiles)
        {
            SetProfiles(profiles);

            // More batches remain while loaded is below the fixed missing count. Otherwise the
            // request is complete.
            _reqInfo.loaded += _reqInfo.requested;
            if (_reqInfo.loaded < _reqInfo.missing.Count)
            {
                DoRequest();
                return;
            }

            OnProfilesLoadingFinished();
        }

        private void OnProfilesLoadingFinished()
        {
            // The result is rebuilt from the cache after every batch has been stored, so it covers
            // all requested ids, not just the fetched ones.
            var profiles = GetProfiles(_reqInfo.ids);
            var holder = _reqInfo.holder;
            var onSuccess = _reqInfo.onSuccess;

            // A released holder skips delivery, but the queue is still drained below.
            if (!holder.IsReleased)
            {
                DispatchResult(onSuccess, holder, profiles);
            }

            _reqInfo.status = ReqInfo.Status.CLOSED;

            ReqInfo reqInfo = null;
            while (_reqInfoQueue.Count != 0)
            {
                reqInfo = _reqInfoQueue.Dequeue();
                holder = reqInfo.holder;
                var forced = reqInfo.forced;
                // The loop stops at the first queued request that is forced or can't be fully
                // answered from cache. That request stays in reqInfo and becomes the next active
                // one.
                if (forced || (profiles = Fetch(reqInfo.ids)) == null)
                {
                    break;
                }

                // When the delegate runs, it clears reqInfo. A loop that ends after serving each
                // queued request from cache then leaves the manager idle.
                holder.SafeDeliver(delegate
                {
                    onSuccess = reqInfo.onSuccess;
                    DispatchResult(onSuccess, holder, profiles);
                    reqInfo = null;
                });
            }

            _reqInfo = reqInfo;
            if (_reqInfo != null)
            {
                LaunchProfilesLoading();
            }
        }

        /// <summary>
        /// Per-call state: the requested ids, the ids still to fetch, batch progress, callbacks,
        /// lifecycle status, the caller's holder and the forced flag.
        /// </summary>
        private class ReqInfo
        {
            public enum Status
            {
                CREATED = 0,
                ACTIVE = 1,
                CLOSED = 2
            }

            public List<string> ids;
            public List<string> missing;
            public int loaded;
            public int requested;
            public OnSuccess onSuccess;
            public OnFailure onFailure;
            public Status status;
            public Holder holder;
            public bool forced;
        }
    }

    /// <summary>
    /// Swaps in a mock request through the CreateRequest hook. Caching, batching and queueing stay
    /// the same.
    /// </summary>
    public class ProfileManagerWithMockRequest : ProfileManager
    {
        public ProfileManagerWithMockRequest() : base() { }
        
        protected override GetPlayersInfoRequest CreateRequest(List<string> ids,
            Game.Requests.Request<GetPlayersInfoRequest>.OnSuccess onSuccess)
        {
            return new GetPlayersInfoMockRequest(ids, onSuccess);
        }
    }
}
