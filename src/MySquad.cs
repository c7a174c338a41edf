/*
 * Keeps a client-side view of one squad: the server Squad state, a list of SquadSlot wrappers
 * holding resolved player profiles, and whether the local player leads. Squad notifications from
 * the mail messenger trigger Refresh. Its response replaces the state, resolves profiles again,
 * and reports matching and match transitions to the listener. Initialize must be called after
 * construction to fill SquadSlots. Unsubscribe, or Leave, drops the mail subscription and the
 * pending requests. The remaining actions pass SquadID to SquadResources and return its holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.Utils;
using Game.Core;
using BattleMechs.Client;
using Game.Mail;
using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Api.V1.Clans;

public class MySquad : ISquad, Game.Mail.IMailSubscriber<SquadNotificationReceived>
{
    private bool _inBattle;
    private SquadResources _squadAPI;
    private bool _currentLeadershipStatus;
    private Squad _squadInstance;
    private ISquadEventsListener _squadEventsListener;
    /// <summary>
    /// Holder of the pending profile lookup. It is cleared when the lookup completes and released
    /// before a new lookup starts.
    /// </summary>
    private Game.Core.Holder _resolvingHolder;
    private string _squadId;
    /// <summary>
    /// Holder of the latest squad Get request. Each Refresh overwrites it, and a response releases
    /// it only while it is still the latest.
    /// </summary>
    private Game.Core.Holder _refreshHolder;


    public MySquad(string id, Squad squad, SquadResources api, ISquadEventsListener squadEventsListener)
    {
        // The instance stays registered for SquadNotificationReceived until Unsubscribe is called.
        MailMessenger.Subscribe(this);
        SquadID = id;
        _squadAPI = api;
        // Slot 0 is treated as the leader everywhere in this class. This seeds the flag that
        // OnProfilesResolved compares against to detect leadership changes.
        _currentLeadershipStatus = squad.Slots[0].PlayerId.Equals(Player.id);
        _squadInstance = squad;
        _squadEventsListener = squadEventsListener;

    }



    public string SquadID
    {
        get
        {
            return _squadId;
        }

        private set
        {
            _squadId = value;
        }
    }

    public Squad Squad
    {
        get
        {
            return _squadInstance;
        }
    }

    /// <summary>
    /// Null until the first profile lookup finishes; each later lookup rebuilds it wholesale.
    /// </summary>
    public List<SquadSlot> SquadSlots { get; private set; }

    /// <summary>
    /// Counts every slot, including pending, rejected and expired invites.
    /// </summary>
    public int SquadCount
    {
        get
        {
            return _squadInstance.Slots.Count;
        }
    }

    public int SquadActivePlayersCount
    {
        get
        {
            // The check compares exact types, so only OnlineMember and OfflineMember slots count.
            return _squadInstance.Slots.FindAll(x => x.GetType() == typeof(Squad.OnlineMember) || x.GetType() == typeof(Squad.OfflineMember)).Count;
        }
    }

    public int SquadPotentialPlayersCount
    {
        get
        {
            // Adds pending invites but leaves out rejected and expired ones. Example: 2 members, 1
            // pending invite and 1 expired invite give 3.
            return SquadActivePlayersCount + _squadInstance.Slots.FindAll(x => x.GetType() == typeof(Squad.PendingInvite)).Count;
        }
    }

    public bool IsSomebodyInBattle
    {
        get
        {
            bool result = false;

            // Stops at the first member that reports InGame. Invite slots are skipped, so a squad
            // with no members yields false.
            foreach (var slot in _squadInstance.Slots)
            {
                if (slot.GetType() == typeof(Squad.OnlineMember))
                {
                    result = ((Squad.OnlineMember)slot).InGame;
                    if (result)
                    {
                        break;
                    }
                }

                if (slot.GetType() == typeof(Squad.OfflineMember))
                {
                    result = ((Squad.OfflineMember)slot).InGame;
                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }
    }

    public bool IsPLayerInBattle(string playerId)
    {
        foreach (var slot in _squadInstance.Slots)
        {
            // A matching invite slot falls through both type checks and the search goes on, so
            // only a member slot can decide the result.
            if (!slot.PlayerId.Equals(playerId))
                continue;

            if (slot.GetType() == typeof(Squad.OnlineMember))
            {
                return ((Squad.OnlineMember)slot).InGame;
            }

            if (slot.GetType() == typeof(Squad.OfflineMember))
            {
                return ((Squad.OfflineMember)slot).InGame;
            }
        }

        return false;
    }

    public void Unsubscribe()
    {
        // Releases the pending refresh and profile-lookup holders, then removes the mail
        // subscription added in the constructor.
        _refreshHolder.SafeRelease();
        _resolvingHolder.SafeRelease();
        MailMessenger.Unsubscribe<SquadNotificationReceived>(this);

    }

    public void Initialize()
    {
        ResolvePlayers(_squadInstance.Slots);
    }

    public Game.Core.Holder Leave(Action onLeaveSuccess, Action onLeaveFailed)
    {
        Unsubscribe();
        // The task is built before SquadID is cleared, so it still carries the squad's id.
        var myTask = new LeaveSquadTask(SquadID, _squadAPI, onLeaveSuccess, onLeaveFailed);
        SquadID = string.Empty;
        Game.Core.Holder.SafeRelease(ref _resolvingHolder);

        return myTask.Execute();
    }

    public bool InSquad(string playerId)
    {
        for (int i = 0; i < _squadInstance.Slots.Count; i++)
        {
            // Any slot type matches, invites included; null slots are skipped.
            if (_squadInstance.Slots[i] != null && _squadInstance.Slots[i].PlayerId.Equals(playerId))
                return true;
        }
        return false;
    }

    public bool IsLeader(string playerID)
    {
        return _squadInstance.Slots[0].PlayerId.Equals(playerID);
    }

    public SquadSlot GetSlot(string playerID)
    {
        SquadSlot result = null;
        if (SquadSlots != null)
        {
            for (int i = 0; i < SquadSlots.Count; i++)
            {
                // If several slots match, the last one is returned. The result is null when
                // SquadSlots is not built yet or the player is absent.
                if (SquadSlots[i] != null && SquadSlots[i].PlayerProfile.Player.Id == playerID)
                {
                    result = SquadSlots[i];
                }
            }
        }
        return result;
    }

    public Game.Core.Holder Refresh(Action onRefreshSuccess = null, ErrorCallback onSquadGetFailed = null)
    {
        // The caller gets outerHolder instead of the request holder, and results reach the caller
        // through its SafeDeliver. The request holder itself is kept in _refreshHolder.
        var outerHolder = new Game.Core.SimpleHolder();
        Game.Core.Holder requestHolder = null;

        Action<GetSquadResponse> onSuccess = (responce) =>
        {
            OnSquadGetSuccess(responce);

            outerHolder.SafeDeliver(onRefreshSuccess);

            // Releases only if no newer Refresh has replaced _refreshHolder, so an older response
            // never releases a newer request.
            if (_refreshHolder == requestHolder)
                _refreshHolder.SafeRelease();

        };

        ErrorCallback onFail = (status, code, message) =>
        {
            outerHolder.SafeDeliver(() => onSquadGetFailed.SafeInvoke(status, code, message));

            if (_refreshHolder == requestHolder)
                _refreshHolder.SafeRelease();
        };
        // requestHolder is assigned after the lambdas are created; they read the captured variable
        // when they run.
        requestHolder = _squadAPI.Get(SquadID, onSuccess, onFail);
        _refreshHolder = requestHolder;

        return outerHolder;
    }

    private void OnSquadGetSuccess(GetSquadResponse responce)
    {
        if (responce == null)
            return;

        // A response with no state is taken to mean the squad is gone, so the squad manager leaves
        // it.
        if (responce.State == null)
        {
            PlayerContext.SquadManager.Leave(null, null);
            return;
        }

        // The previous state is kept so transitions can be compared after the swap.
        var oldSquadInstance = _squadInstance;

        _squadInstance = responce.State;

        // Releases any lookup started for the old state before resolving the new slots.
        Game.Core.Holder.SafeRelease(ref _resolvingHolder);
        ResolvePlayers(_squadInstance.Slots);

        // Fires only when MillisSinceMatchingStart switches between set and unset. Example: old
        // unset and new 1200 gives OnMatchingLaunched; old 1200 and new unset gives
        // OnMatchingFinished; both set gives nothing.
        if ((_squadInstance.MillisSinceMatchingStart.HasValue && !oldSquadInstance.MillisSinceMatchingStart.HasValue) ||
            (!_squadInstance.MillisSinceMatchingStart.HasValue && oldSquadInstance.MillisSinceMatchingStart.HasValue))
        {
            if (_squadInstance.MillisSinceMatchingStart.HasValue)
            {
                OnMatchingLaunched();
            }
            else
            {
                OnMatchingFinished();
            }
        }
        // Only the change from no InGame to some InGame raises MatchOpen; the reverse change
        // raises nothing.
        if (_squadInstance.InGame != null && oldSquadInstance.InGame == null)
        {
            OnMatchOpen();
        }

    }


    private void OnMatchingLaunched()
    {

        _squadEventsListener.SquadLeaderStartMatching();
    }


    private void OnMatchingFinished()
    {
        _squadEventsListener.SquadLeaderEndMatching();
    }

    private void OnMatchOpen()
    {
        _squadEventsListener.MatchOpen();
    }

    public Game.Core.Holder ChangeLeader(string newLeader, Action onChangeSuccess, ErrorCallback onChangeFailed)
    {
        return _squadAPI.ChangeLeader(SquadID, newLeader, onChangeSuccess, onChangeFailed);
    }

    public Game.Core.Holder StartMatching(List<GameMode> gameModes, Action onStartSuccess, ErrorCallback onStartFailed)
    {
        return _squadAPI.JoinMatchmaking(SquadID, gameModes, onStartSuccess, onStartFailed);
    }

    public Game.Core.Holder LeaveMatchmaking(Action onCancelSuccess, ErrorCallback onCancelFailed)
    {
        return _squadAPI.LeaveMatchmaking(SquadID, onCancelSuccess, onCancelFailed);
    }

    public Game.Core.Holder Kick(string playerID, Action onKickSuccess, ErrorCallback onKickFailed)
    {
        return _squadAPI.Kick(SquadID, playerID, onKickSuccess, onKickFailed);
    }

    public Game.Core.Holder CancelInvite(string playerID, Action onCancelInviteSuccess, ErrorCallback onCancelInviteFailed)
    {
        return _squadAPI.CancelInvite(SquadID, playerID, onCancelInviteSuccess, onCancelInviteFailed);
    }

    public void MailReceived(SquadNotificationReceived message)
    {
        switch (message.NotificationType)
        {
            case BattleMechs.Client.Api.V1.NotificationType.SQUAD_CHANGED:
                var squadChated = message.GetNotification<SquadChanged>();
                // Notifications for other squads are ignored.
                if (squadChated != null && squadChated.SquadId == SquadID)
                {
                    // The returned holder is discarded here; the request stays reachable through
                    // _refreshHolder.
                    Refresh(null, null);
                }
                break;
            case BattleMechs.Client.Api.V1.NotificationType.KICKED_FROM_SQUAD:
                var kickMessage = message.GetNotification<KickedFromSquad>();
                if (kickMessage != null && kickMessage.SquadId == SquadID)
                {
                    _squadEventsListener.ReceiveKick();
                }
                break;
        }
    }

    private void ResolvePlayers(List<Squad.Slot> squadSlots)
    {
        // One id is taken per slot, in slot order, including invite slots.
        var players = squadSlots.Select(x => x.PlayerId).ToList();

        Game.Core.Holder.SafeRelease(ref _resolvingHolder);
        // The lookup's holder is written back into _resolvingHolder by ref, and OnProfilesResolved
        // receives the result.
        ApplicationContext.ProfileManager.GetPlayerProfiles(players, OnProfilesResolved, null, ref _resolvingHolder, false);
    }

    private void OnProfilesResolved(Game.Core.Holder holder, Dictionary<string, PlayerProfile> profiles)
    {
        // The finished lookup no longer needs releasing.
        _resolvingHolder = null;
        SquadSlots = new List<SquadSlot>();

        // Reads the current _squadInstance, not the list given to ResolvePlayers. Every slot's
        // player id must be a key in profiles, or the indexer throws KeyNotFoundException.
        for (int i = 0; i < _squadInstance.Slots.Count; i++)
        {
            bool isLeader = (i == 0);

            var playerId = _squadInstance.Slots[i].PlayerId;
            var squadSlot = new SquadSlot(_squadInstance.Slots[i], profiles[playerId], isLeader);
            SquadSlots.Add(squadSlot);
        }

        _squadEventsListener.SquadChanged();
        // Toggling the stored flag keeps it in step with IsLeader. The listener hears about a
        // change only after SquadChanged.
        if (_currentLeadershipStatus != IsLeader(Player.id))
        {
            _currentLeadershipStatus = !_currentLeadershipStatus;
            _squadEventsListener.PlayerLeadershipStatusChanged(_currentLeadershipStatus);
        }
    }

}
