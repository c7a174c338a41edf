/*
 * Keeps a rotating feed of gacha winner entries. The log is fetched only while the hangar client
 * is connected. Soft fetches also skip while a request is in flight or within MinRequestTime of
 * the last success; a player level-up forces a fetch. New entries queue in _toShow. GetNext moves
 * a matching entry into _store, and when nothing matches, it recycles _store back into the queue
 * and requests a soft refetch. Entries whose preset has no active happening are pruned on each
 * fetch and when a festival ends. The queue is interleaved by preset so that presets alternate.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Game.Mail;
using MVCS.Services.Player;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using StrangePlayerService = MVCS.Services.Player.PlayerService;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;
using Random = UnityEngine.Random;
using BattleMechs.Client.Message;
namespace MVCS.Services.Happenings
{
    public class WinnersLogService : IWinnersLogSerivce, IInitializable, IDisposable, IMailSubscriber<FestivalUpdatedMailMessage>
    {
        [Inject]
        private StrangePlayerService.Inited _onPlayerInited;
        [Inject]
        private StrangePlayerService.LevelUp _onPlayerLevelUp;
        [Inject]
        private HangarClientService.ClienStateChanged _onClienStateChanged;
        [Inject]
        private IHangarClientService _hangarService;
        [Inject]
        private IPlayerService _player;
        [Inject]
        private IGachaResource _api;
        [Inject]
        private IMailMessengerService _mail;
        [Inject]
        public WinnersLogUpdated WinnersLogUpdated { get; private set; }
        /// <summary>
        /// Compared against differences of ServerTimeUtils.currentServerTime; inside this window a
        /// soft fetch is skipped.
        /// </summary>
        private const long MinRequestTime = 600000L;
        /// <summary>
        /// Set only when a fetch result is handled, so a failed request does not start the cache
        /// window.
        /// </summary>
        private long _lastRequestTime;
        /// <summary>
        /// Stops overlapping soft fetches; a forced fetch ignores it.
        /// </summary>
        private bool _isLoading;
        private DisposableCollection _disposer = new DisposableCollection();
        /// <summary>
        /// Entries already handed out by GetNext; they are recycled into _toShow when the queue
        /// runs dry.
        /// </summary>
        private readonly List<WinnerLogItem> _store = new List<WinnerLogItem>();
        private readonly List<WinnerLogItem> _toShow = new List<WinnerLogItem>();
        public void Initialize() {
            _disposer += _onPlayerInited.MapListener(SoftFetchWinnersLog);
            _disposer += _onPlayerLevelUp.MapListener(ForceFetchWinnersLog);
            // Any change of client state triggers a soft fetch; the two states are ignored.
            _disposer += _onClienStateChanged.MapListener((current, previous) => SoftFetchWinnersLog());
            _player.IsLoaded.May(SoftFetchWinnersLog);
            _mail.Subscribe(this);
        }
        public void Dispose() {
            _mail.Unsubscribe(this);
            _toShow.Clear();
            _store.Clear();
            _disposer.Dispose();
        }
        /// <summary>
        /// Only checks the pending queue; unlike GetNext, it never refills.
        /// </summary>
        public bool HasNext(HappeningPreset.Type presetMask) {
            return _toShow.Find(x => (presetMask & x.Preset) != 0) != null;
        }
        public WinnerLogItem GetNext(HappeningPreset.Type presetMask) {
            WinnerLogItem item = _toShow.Find(x => (presetMask & x.Preset) != 0);
            bool noData = item == null;
            // Nothing pending matches, so already shown entries are recycled before a second
            // attempt.
            if (item == null) {
                RefillToShow();
                item = _toShow.Find(x => (presetMask & x.Preset) != 0);
            }
            if (item != null) {
                // A shown entry moves to _store so that a later refill can bring it back.
                _toShow.Remove(item);
                if (!_store.Contains(item))
                    _store.Add(item);
            }
            // Refetches only when the first lookup found nothing; it is soft, so the cache window
            // still applies.
            noData.May(SoftFetchWinnersLog);
            return item;
        }
        private void RefillToShow() {
            foreach (WinnerLogItem item in _store) {
                if (!_toShow.Contains(item))
                    _toShow.Add(item);
            }
            // A random shuffle followed by interleaving gives random order within each preset and
            // alternation across presets.
            _toShow.Shuffle();
            ShuffleItems();
        }
        
        private void ForceFetchWinnersLog() {
            if (!_hangarService.IsConnected) {
                return;
            }
            _isLoading = true;
            _api.GetGachaWinnersLog()
                .Then(x => x.May(WinnersLogFetchCompleteHandler))
                .Finally(() => _isLoading = false);
        }
        private void SoftFetchWinnersLog() {
            // Example: last success at 1,000,000 and now 1,500,000 gives a difference of 500,000,
            // which is below 600,000, so no request is sent.
            var fetch = !IsCached && !_isLoading;
            fetch.May(ForceFetchWinnersLog);
        }
        
        private bool IsCached
        {
            get
            {
                long currentTime = ServerTimeUtils.currentServerTime;
                return (currentTime - _lastRequestTime) < MinRequestTime;
            }
        }
        private void WinnersLogFetchCompleteHandler(AllRareDropMessage addDropData) {
            _lastRequestTime = ServerTimeUtils.currentServerTime;
            bool received = false;
            foreach (RareItemsDropMessage eventDropInfo in addDropData.List) {
                var preset = HappeningPreset.FromString(eventDropInfo.Id);
                foreach (DropItem dropItem in eventDropInfo.list) {
                    WinnerLogItem item = new WinnerLogItem {Preset = preset, Drop = dropItem, StyleId = eventDropInfo.GachaStyleId};
                    // Equality is value-based (see WinnerLogItem), so an entry already queued or
                    // already shown is not added again.
                    if (!_store.Contains(item) && !_toShow.Contains(item)) {
                        _toShow.Add(item);
                        received = true;
                    }
                }
            }
            // Entries of inactive presets are dropped before interleaving, so they never reach the
            // queue order.
            ValidateItems();
            ShuffleItems();
            // The signal and the pruning run only when at least one new entry was queued.
            received.May(WinnersLogUpdated.Dispatch);
            received.May(ShowOnlyUnique);
        }
        /// <summary>
        /// Keeps only entries whose preset has an active happening, in both the pending and the
        /// shown lists.
        /// </summary>
        private void ValidateItems() {
            var activeTypes = MenuContext.Happenings.GetActiveTypes();
            _toShow.RemoveAll(x => !activeTypes.Contains(x.Preset));
            _store.RemoveAll(x => !activeTypes.Contains(x.Preset));
        }
        /// <summary>
        /// Walks backwards so that RemoveAt does not shift indices still to be visited; drops
        /// pending entries equal to shown ones.
        /// </summary>
        private void ShowOnlyUnique() {
            int index = _toShow.Count - 1;
            for (int i = index; i >= 0; --i) {
                if (_store.Contains(_toShow[i])) {
                    _toShow.RemoveAt(i);   
                }
            }
        }
        /// <summary>
        /// Groups pending entries by preset, keeping their current order, then takes one from each
        /// group per round. Example: groups [A1, A2, A3] and [L1], with A enumerated first, give
        /// A1, L1, A2, A3. A group with no entry at index i adds nothing in that round.
        /// </summary>
        private void ShuffleItems() {
            var maxSortedItemsCount = 0;
            var resultItems = new List<WinnerLogItem>();
            var logItemDictionary = new Dictionary<HappeningPreset.Type, List<WinnerLogItem>>();
            foreach (var logElement in _toShow) {
                List<WinnerLogItem> sortedItemsList;
                if (!logItemDictionary.TryGetValue(logElement.Preset, out sortedItemsList)) {
                    sortedItemsList = new List<WinnerLogItem>();
                    logItemDictionary.Add(logElement.Preset, sortedItemsList);
                }
                sortedItemsList.Add(logElement);
            }
            var sortedItemsLists = new List<List<WinnerLogItem>>(logItemDictionary.Values);
            sortedItemsLists.ForEach(x => maxSortedItemsCount = Mathf.Max(x.Count, maxSortedItemsCount));
            for (var i = 0; i < maxSortedItemsCount; ++i) {
                sortedItemsLists.ForEach(x => x.GetSafe(i).May(resultItems.Add));
            }
            _toShow.Clear();
            _toShow.AddRange(resultItems);
        }

        public void MailReceived(FestivalUpdatedMailMessage message)
        {
            // When a festival ends, entries for presets that are no longer active are pruned.
            if (message.EventType == FestivalUpdatedMailMessage.Type.End)
            {
                ValidateItems();
            }
        }
    }
    /// <summary>
    /// Value-equal log entry: two items count as equal when their combined hashes of preset,
    /// nickname, content item info and style id match. List Contains and Remove rely on this.
    /// </summary>
    public class WinnerLogItem : IEqualityComparer<WinnerLogItem>
    {
        public string StyleId { get; set; }
        public HappeningPreset.Type Preset;
        public DropItem Drop;
        public override bool Equals(object obj) {
            if (!(obj is WinnerLogItem))
                return false;
            return Equals(this, (WinnerLogItem)obj);
        }
        public override int GetHashCode() {
            return GetHashCode(this);
        }
        public bool Equals(WinnerLogItem x, WinnerLogItem y)
        {
            return GetHashCode(x) == GetHashCode(y);
        }
        public int GetHashCode(WinnerLogItem winner) {
            // Multiply-by-23 accumulation over each field in turn; int overflow wraps in the
            // default unchecked context.
            int hash = 17;
            hash = hash * 23 + (int)winner.Preset;
            hash = hash * 23 + winner.Drop.nickname.GetHashCode();
            hash = hash * 23 + GetHashCode(winner.Drop.ContentItemInfo);
            hash = hash * 23 + winner.StyleId.TryGetHashCode();
            return hash;
        }
        public static int GetHashCode(ContentItemInfo info) {
            // A missing content item contributes 0 to the outer hash.
            if (info == null)
            {
                return 0;
            }
            int hash = 17;
            hash = hash * 23 + info.Type.GetHashCode();
            hash = hash * 23 + info.Id.GetHashCode();
            hash = hash * 23 + info.Value.GetHashCode();
            hash = hash * 23 + info.PromotionLevel;
            hash = hash * 23 + info.HangarSlot;
            return hash;
        }
    }
}
