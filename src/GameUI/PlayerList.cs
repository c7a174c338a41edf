/*
 * Fills a scrollable squad or duel player list from one of several interchangeable sources:
 * friends, players from recent battles, clan members, or nothing. PlayerList owns the rows and the
 * loading, empty and retry widgets. Selecting a Strategy clears the rows and asks the matching
 * source to fill, usually through an asynchronous request whose Holder the list keeps and releases
 * before the next request. Each source answers by calling Clear, then AddPlayer once per row, and
 * finally FinishFillingList, which hides the loading widget and raises the data-updated callback
 * so the scrollable list reads the rows back through GetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// Builds rows from the social friends known to FriendsManager. Fill and ManualFill differ only
    /// in which FriendsManager request they make, and both send the answer to OnGotFriendList,
    /// which ends with FinishFillingList on every path.
    /// </summary>
    public class FriendsList : IPlayerListFillingStrategy
    {
        PlayerList _list;

        public string EmptyMessage
        {
            get { return Localization.GetText("squad/friends_list_empty_message"); }
        }

        public Holder Fill(PlayerList list)
        {
            _list = list;
            return MenuContext.FriendsManager.GetFriends(OnGotFriendList);
        }

        public Holder ManualFill(PlayerList list)
        {
            _list = list;
            return MenuContext.FriendsManager.ForceGetFriends(OnGotFriendList);
        }

        /// <summary>
        /// No active social providers, a null dictionary or an empty one all count as an empty
        /// list. Otherwise friends are sorted by descending PlayerOnlineState value and then by
        /// name, and each row's index is its sorted position; for example, the third friend after
        /// sorting gets index 2.
        /// </summary>
        void OnGotFriendList(Dictionary<string, SocialFriendInfo> friends)
        {
            if (MenuContext.FriendsManager.GetActiveProvidersCount() == 0
                || friends == null
                || friends.Count == 0)
            {
                _list.Clear();
                _list.HandleEmptyListSituation();
            }
            else
            {
                List<SocialFriendInfo> sortedFriends
                    = friends.Values.OrderByDescending(x => x.Player.PlayerOnlineState).ThenBy(x => x.Player.Name).ToList();

                // Earlier contents are cleared on both paths before new rows are added.
                _list.Clear();

                for (int i = 0; i < sortedFriends.Count; i++)
                {
                    SocialFriendInfo friend = sortedFriends[i];

                    // Squad lists take SquadListElementData and duel lists take
                    // DuelListElementData, and each carries the Friend relation from its own squad
                    // or duel API.
                    if (_list.Type == PlayerList.ListType.Squad)
                    {
                        SquadListElementData data = new SquadListElementData
                        {
                            Friend = friend,
                            ElementType = BattleMechs.Client.Api.V1.Squads2.Relation.Friend,
                            PlayerId = friend.Player.Id,
                            index = i
                        };

                        _list.AddPlayer(data, PlayerList.FillingStrategy.Friends);
                    }
                    else if(_list.Type == PlayerList.ListType.Duel)
                    {
                        DuelListElementData data = new DuelListElementData
                        {
                            Friend = friend,
                            ElementType = BattleMechs.Client.Api.V1.Duels.Relation.Friend,
                            PlayerId = friend.Player.Id,
                            index = i
                        };

                        _list.AddPlayer(data, PlayerList.FillingStrategy.Friends);
                    }
                }
            }

            _list.FinishFillingList(PlayerList.FillingStrategy.Friends);
        }

        /// <summary>
        /// Nothing to cancel, because this strategy keeps no holder of its own.
        /// </summary>
        public void CancelFilling()
        {
        }
    }

    /// <summary>
    /// Builds rows from the players of the local player's recent battles. The first answer is
    /// sorted once and cached in cachedHistory, so a later Fill redraws synchronously from the
    /// cache and returns null instead of a holder; ManualFill drops the cache to force a new
    /// request.
    /// </summary>
    public class HistoryList : IPlayerListFillingStrategy
    {
        /// <summary>
        /// Orders history entries by ascending Order and, when Order is equal, by player name; a
        /// null comparand sorts before any wrapper.
        /// </summary>
        class SortableWrapperForPlayer : IComparable<SortableWrapperForPlayer>
        {
            public SortableWrapperForPlayer(BattleMechs.Client.Api.V1.Players.PlayerFromLastBattle player, int order)
            {
                Player = player;
                Order = order;
            }

            public int CompareTo(SortableWrapperForPlayer comparePart)
            {
                if (comparePart == null)
                {
                    return 1;
                }

                if (Order == comparePart.Order)
                {
                    return Player.Player.Name.CompareTo(comparePart.Player.Player.Name);
                }

                return Order.CompareTo(comparePart.Order);
            }

            public BattleMechs.Client.Api.V1.Players.PlayerFromLastBattle Player { get; private set; }

            public int Order { get; private set; }
        }

        /// <summary>
        /// Group ranks in this order: clan members, friends, teammates, enemies. PerformSort
        /// multiplies the rank by 1 for online players and 10 for offline ones, so every online
        /// player (1 to 4) sorts before every offline one (10 to 40). For example, an online enemy
        /// gets 4 and an offline clan member gets 10.
        /// </summary>
        private const int clanmemberOrder = 1;
        private const int friendOrder = 2;
        private const int teammateOrder = 3;
        private const int enemyOrder = 4;

        /// <summary>
        /// Clan captured when PlayerList builds its strategies, and used only to detect clanmates.
        /// </summary>
        MyClan _myClan;
        PlayerList _list;

        /// <summary>
        /// Sorted wrappers from the last successful request; null until then, and null again after
        /// ManualFill.
        /// </summary>
        List<SortableWrapperForPlayer> cachedHistory;
        Holder queryHolder;

        public HistoryList(MyClan myClan)
        {
            _myClan = myClan;
        }

        public string EmptyMessage
        {
            get { return Localization.GetText("squad/battle_history_empty_message"); }
        }

        public Holder Fill(PlayerList list)
        {
            _list = list;

            if (Holder.SafeCheck(queryHolder))
            {
                return null;
            }

            if (cachedHistory == null)
            {
                return GetHistory();
            }
            else
            {
                ProcessHistory(cachedHistory);

                return null;
            }
        }

        public Holder ManualFill(PlayerList list)
        {
            cachedHistory = null;
            return Fill(list);
        }

        Holder GetHistory()
        {
            return BattleMechs.Client.RestApiClient.ClanResource.GetPlayersFromLastGames(OnGetHistorySuccess, OnGetHistoryFailed);
        }

        /// <summary>
        /// A non-empty answer is sorted and cached before it is drawn. A null or empty player list
        /// clears the rows and shows the empty message instead, and the query holder is released in
        /// both cases.
        /// </summary>
        void OnGetHistorySuccess(BattleMechs.Client.Api.V1.Clans.GetPlayersFromLastGamesResponse success)
        {
            if (success.Players != null &&
                success.Players.Count > 0)
            {
                PerformSort(success.Players.ToList());
                ProcessHistory(cachedHistory);
            }
            else
            {
                if (_list != null)
                {
                    _list.Clear();
                    _list.HandleEmptyListSituation();
                    _list.FinishFillingList(PlayerList.FillingStrategy.History);
                }
            }

            Holder.SafeRelease(ref queryHolder);
        }

        /// <summary>
        /// A failed request clears the rows and shows the retry panel rather than the empty
        /// message; the cache is left as it was.
        /// </summary>
        void OnGetHistoryFailed(int code, BattleMechs.Client.Message.ResponseError error, BattleMechs.Client.Message.ErrorMessage message)
        {
            if (_list != null)
            {
                _list.Clear();
                _list.HandleErrorSituation();
                _list.FinishFillingList(PlayerList.FillingStrategy.History);
            }

            Holder.SafeRelease(ref queryHolder);
        }

        /// <summary>
        /// Friend and clan status are read at sort time and stay frozen in the cache until it is
        /// rebuilt. A player who is both a clanmate and a friend is ranked as a clanmate.
        /// </summary>
        void PerformSort(List<BattleMechs.Client.Api.V1.Players.PlayerFromLastBattle> history)
        {
            cachedHistory = new List<SortableWrapperForPlayer>();

            for (int i = 0; i < history.Count; i++)
            {
                BattleMechs.Client.Api.V1.Players.PlayerFromLastBattle player = history[i];

                int onlineState = player.Player.PlayerOnlineState == BattleMechs.Client.Api.V1.Players.PlayerOnlineState.Online ? 1 : 10;
                bool isFriend = MenuContext.FriendsManager.Friends.ContainsKey(player.Player.Id);
                // A clanmate needs both a known own clan and a clan on the entry, matched by clan
                // id.
                bool isClanmate = _myClan != null && player.Clan != null && _myClan.Id == player.Clan.Details.Id;

                if (isClanmate)
                {
                    cachedHistory.Add(new SortableWrapperForPlayer(player, clanmemberOrder * onlineState));
                }
                else if (isFriend)
                {
                    cachedHistory.Add(new SortableWrapperForPlayer(player, friendOrder * onlineState));
                }
                else
                {
                    int factor = player.Teammate ? teammateOrder : enemyOrder;
                    cachedHistory.Add(new SortableWrapperForPlayer(player, factor * onlineState));
                }
            }

            cachedHistory.Sort();
        }

        void ProcessHistory(List<SortableWrapperForPlayer> history)
        {
            if (history == null)
            {
                _list.HandleEmptyListSituation();

                return;
            }

            bool anyToShow = false;
            _list.Clear();

            // y counts only the rows actually added, so indexes stay contiguous when the local
            // player is skipped: for entries [me, A, B], A gets index 0 and B gets index 1.
            for (int i = 0, y = 0; i < history.Count; i++)
            {
                SortableWrapperForPlayer player = history[i];

                // The local player is never listed; if they are the only entry, anyToShow stays
                // false and the empty message is shown.
                if (player.Player.Player.Id == Player.id)
                {
                    continue;
                }

                anyToShow = true;

                if (_list.Type == PlayerList.ListType.Squad)
                {
                    SquadListElementData data = new SquadListElementData
                    {
                        PlayerFromLastBattleData = player.Player,
                        ElementType = BattleMechs.Client.Api.V1.Squads2.Relation.History,
                        PlayerId = player.Player.Player.Id,
                        index = y++
                    };

                    _list.AddPlayer(data, PlayerList.FillingStrategy.History);
                }
                else if (_list.Type == PlayerList.ListType.Duel)
                {
                    DuelListElementData data = new DuelListElementData
                    {
                        PlayerFromLastBattleData = player.Player,
                        ElementType = BattleMechs.Client.Api.V1.Duels.Relation.History,
                        PlayerId = player.Player.Player.Id,
                        index = y++
                    };

                    _list.AddPlayer(data, PlayerList.FillingStrategy.History);
                }
            }

            if (!anyToShow)
            {
                _list.HandleEmptyListSituation();
            }

            _list.FinishFillingList(PlayerList.FillingStrategy.History);
        }

        /// <summary>
        /// Releases the pending history query, if there is one; the cache is kept.
        /// </summary>
        public void CancelFilling()
        {
            Holder.SafeRelease(ref queryHolder);
        }
    }

    // This strategy does nothing. It doesn't fill and doesn't clear the list.
    public class DefaultFillingStrategy : IPlayerListFillingStrategy
    {
        public string EmptyMessage
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns a new SimpleHolder, which PlayerList keeps as its current holder and releases on
        /// the next fill; no rows are added and FinishFillingList is not called.
        /// </summary>
        public Holder Fill(PlayerList list)
        {
            return new SimpleHolder();
        }

        public Holder ManualFill(PlayerList list)
        {
            return Fill(list);
        }

        public void CancelFilling()
        {
        }
    }


    /// <summary>
    /// Serves the rows in _elementsById as an IDataProvider, but they only become visible when
    /// FinishFillingList raises the registered callback. The Strategy assignment in the constructor
    /// already clears and fills, so playerList and loadingState must be non-null and
    /// MenuContext.ClanController must be available at construction.
    /// </summary>
    public class PlayerList : IDataProvider
    {
        /// <summary>
        /// Keys into _fillingStrategies and tags on AddPlayer and FinishFillingList calls; None
        /// maps to the do-nothing strategy.
        /// </summary>
        public enum FillingStrategy
        {
            Friends,
            ClanMembers,
            History,
            None
        }

        /// <summary>
        /// Decides which element data type the strategies create for each row.
        /// </summary>
        public enum ListType
        {
            Squad,
            Duel
        }

        public ListType Type { get; private set; }
        public bool IsBlocked { get; protected set; }

        Action _onDataUpdated = null;

        DynamicScrollableList _playerList;
        /// <summary>
        /// Rows keyed by player id; a second row for the same id is dropped, and GetData indexes
        /// follow the dictionary's enumeration order.
        /// </summary>
        Dictionary<string, BasePlayerListElementData> _elementsById;

        Dictionary<FillingStrategy, IPlayerListFillingStrategy> _fillingStrategies;
        FillingStrategy _strategy;

        Text _emptyLabel;

        GameObject _retryPanel;
        GameObject _loadingState;

        /// <summary>
        /// Holder of the latest fill request, released before each new fill and by ReleaseHolders.
        /// </summary>
        Holder _currentHolder;

        public PlayerList(DynamicScrollableList playerList, Text emptyLabel, GameObject retryPanel, GameObject loadingState, ListType type)
        {
            _playerList = playerList;
            _emptyLabel = emptyLabel;
            _loadingState = loadingState;
            _retryPanel = retryPanel;
            Type = type;

            _elementsById = new Dictionary<string, BasePlayerListElementData>();
            Strategy = FillingStrategy.None;
        }

        public FillingStrategy Strategy
        {
            get { return _strategy; }
            set
            {
                // Assigning the current value again still clears the list and refetches.
                _strategy = value;

                //when we change filling strategy - we clear list from previous values and fill it up according to new strategy
                Clear();
                Fill(false);
            }
        }

        /// <summary>
        /// Drops the list's current request and cancels every strategy's pending fill.
        /// </summary>
        public void ReleaseHolders()
        {
            Holder.SafeRelease(ref _currentHolder);
            StopRefresh();
        }

        /// <summary>
        /// Does nothing while the list is blocked; the message text comes from the current
        /// strategy.
        /// </summary>
        public void HandleEmptyListSituation()
        {
            if (_emptyLabel != null && !IsBlocked)
            {
                _emptyLabel.gameObject.SetActive(true);
                _emptyLabel.text = _fillingStrategies[_strategy].EmptyMessage;
            }
        }

        public void HandleErrorSituation()
        {
            if (_loadingState != null)
            {
                _loadingState.gameObject.SetActive(false);
            }

            if (_retryPanel != null)
            {
                _retryPanel.gameObject.SetActive(true);
            }
        }

        private void HideEmptyListLabel()
        {
            if (_emptyLabel != null)
            {
                _emptyLabel.gameObject.SetActive(false);
                _emptyLabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Creates one strategy per FillingStrategy value. On a rebuild, the old strategies'
        /// pending fills are cancelled first, and the history strategy receives the clan instance
        /// that is current at this moment.
        /// </summary>
        void RefreshStrategies()
        {
            if (_fillingStrategies == null)
            {
                _fillingStrategies = new Dictionary<FillingStrategy, IPlayerListFillingStrategy>();
            }
            else
            {
                StopRefresh();
                _fillingStrategies.Clear();
            }

            MyClan myClan = MenuContext.ClanController.MyClanInstance;

            _fillingStrategies.Add(FillingStrategy.ClanMembers, new ClanMembersList());
            _fillingStrategies.Add(FillingStrategy.None, new DefaultFillingStrategy());

            _fillingStrategies.Add(FillingStrategy.Friends, new FriendsList());
            _fillingStrategies.Add(FillingStrategy.History, new HistoryList(myClan));
        }

        /// <summary>
        /// While blocked, the rows stay empty, incoming AddPlayer and FinishFillingList calls are
        /// ignored and the empty label stays hidden; Unblock refetches with the current strategy.
        /// Both methods do nothing when the list is already in the target state.
        /// </summary>
        public void Block()
        {
            if (IsBlocked)
            {
                return;
            }

            HideEmptyListLabel();
            Clear();

            IsBlocked = true;
        }

        public void Unblock()
        {
            if (!IsBlocked)
            {
                return;
            }

            IsBlocked = false;
            Fill(false);
        }

        public void Clear()
        {
            _playerList.Clear(true);
            _playerList.AttachDataProvider(this);
            _elementsById.Clear();
        }

        /// <summary>
        /// Switches the widgets to loading, builds the strategies on first use, releases the
        /// previous request and starts a new one. manualFill selects the strategy's ManualFill,
        /// which for history discards the cache.
        /// </summary>
        void Fill(bool manualFill)
        {
            HideEmptyListLabel();

            _loadingState.gameObject.SetActive(true);

            if (_retryPanel != null)
            {
                _retryPanel.gameObject.SetActive(false);
            }

            if (_fillingStrategies == null || !_fillingStrategies.ContainsKey(_strategy))
            {
                RefreshStrategies();
            }

            Holder.SafeRelease(ref _currentHolder);
            _currentHolder = manualFill ? _fillingStrategies[_strategy].ManualFill(this) : _fillingStrategies[_strategy].Fill(this);
        }

        public void Refresh()
        {
            Fill(true);
        }

        /// <summary>
        /// Cancels every strategy, not just the current one, so no earlier strategy's pending
        /// answer is left running.
        /// </summary>
        public void StopRefresh()
        {
            List<FillingStrategy> keys = new List<FillingStrategy>(_fillingStrategies.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                _fillingStrategies[keys[i]].CancelFilling();
            }
        }

        /// <summary>
        /// Redraws the stored rows without a new request: the scrollable list is cleared and
        /// re-attached while _elementsById is kept, and FinishFillingList raises the update
        /// callback. Has no effect while blocked.
        /// </summary>
        public void Refill()
        {
            _playerList.Clear(true);
            _playerList.AttachDataProvider(this);
            FinishFillingList(Strategy);
        }

        /// <summary>
        /// Drops rows tagged with another strategy, such as a late answer from a strategy that has
        /// since been replaced, and rows that arrive while blocked; the first row for a player id
        /// wins.
        /// </summary>
        public void AddPlayer(BasePlayerListElementData element, FillingStrategy strategy)
        {
            if (_strategy != strategy || IsBlocked)
            {
                return;
            }

            if (!_elementsById.ContainsKey(element.PlayerId))
            {
                _elementsById.Add(element.PlayerId, element);
            }
        }

        /// <summary>
        /// Uses the same guards as AddPlayer. The registered callback is invoked directly, so
        /// RegisterDataUpdatedCallback must have been called before any fill completes.
        /// </summary>
        public void FinishFillingList(FillingStrategy strategy)
        {
            if (_strategy != strategy || IsBlocked)
            {
                return;
            }

            _loadingState.gameObject.SetActive(false);
            if (_playerList != null)
            {
                _onDataUpdated();
            }
        }

        public void RegisterDataUpdatedCallback(Action onDataUpdated)
        {
            _onDataUpdated = onDataUpdated;
        }

        public BaseListElementData GetData(int index)
        {
            if (index < _elementsById.Count && index >= 0)
            {
                return _elementsById.Values.ElementAt(index);
            }
            return null;
        }

        public bool IsDataPresent(int index)
        {
            return index < _elementsById.Count && index >= 0;
        }

        /// <summary>
        /// No paging: each strategy supplies all of its rows at once.
        /// </summary>
        public bool TryToLoadMoreData(int sign, int start, Action finished)
        {
            return false;
        }
    }
}
