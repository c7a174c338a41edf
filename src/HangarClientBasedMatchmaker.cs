/*
 * Runs a REST-based matchmaking queue as a small state machine. StartMatchmaking stores the modes,
 * type and failure callback, then Join sends a join request. On success the state goes from
 * Joining to Joined and notifications start; the notifier later calls GoToMatch or
 * KickedFromMatchMaking. A join asked for while a leave request is in flight is deferred through
 * _connectAfterLeave. It is replayed when that leave finishes or fails. State changes raise
 * MatchmakerStateChangedEvent only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;

public class HangarClientBasedMatchmaker : IServerMatchmaker
{
    /// <summary>
    /// Starts with a no-op handler, so the State setter can raise it without a null check.
    /// </summary>
    public event Action<MatchmakerState> MatchmakerStateChangedEvent = a => { };

    private List<GameMode> _gameModes = new List<GameMode>();
    private GameType _gameType;
    private Action _onJoinFailed;

    private MatchmakerState _matchmakerState;
    /// <summary>
    /// Restarted on every Join that sends a request, and stopped in GoToMatch. The elapsed time
    /// therefore covers only the latest join attempt.
    /// </summary>
    private readonly Stopwatch _stopwatch;

    private Holder _joinHolder;

    private Holder _leaveHolder;
    /// <summary>
    /// Set when Join is called while a leave request is pending. OnMMLeaveFinished then replays the
    /// Join.
    /// </summary>
    private bool _connectAfterLeave;

    private IMatchMakingEventsNotifier _eventsNotifier;
    private IMatchmakingResource _apiResource;
    private IMatchLoaderService _matchLoader;

    public HangarClientBasedMatchmaker(
        IMatchMakingEventsNotifier eventsNotifier,
        IMatchmakingResource apiResource,
        IMatchLoaderService matchLoader)
    {
        _stopwatch = new Stopwatch();
        _eventsNotifier = eventsNotifier;
        _apiResource = apiResource;
        _matchLoader = matchLoader;
    }

    public long? MillisTillEstimatedMatchingFinish { get; private set; }

    public MatchmakerState State
    {
        get { return _matchmakerState; }
        private set
        {
            if (value == _matchmakerState)
            {
                return;
            }

            _matchmakerState = value;
            MatchmakerStateChangedEvent(value);
        }
    }

    public void StartMatchmaking(List<GameMode> gameModes, GameType gameType, Action onFailed)
    {
        // Once GoingToMatch, both start and stop are ignored, so neither a new join nor a leave
        // can follow the match load.
        if (State == MatchmakerState.GoingToMatch)
        {
            return;
        }

        _gameModes = gameModes;
        _gameType = gameType;
        _onJoinFailed = onFailed;

        Join();
    }

    public void StopMatchmaking()
    {
        if (State == MatchmakerState.GoingToMatch)
        {
            return;
        }

        // Leaves while the state is still Joined or Joining, so a leave request can be sent; only
        // then is the state dropped to Idle.
        LeaveMatchmaking();

        State = MatchmakerState.Idle;
    }

    public void Dispose()
    {
        StopMatchmaking();
    }

    public void HandleDisconnect()
    {
        // Setting Idle first makes LeaveMatchmaking skip the leave request. A disconnect therefore
        // only releases the join holder and stops notifications locally.
        State = MatchmakerState.Idle;
        LeaveMatchmaking();
    }

    private void Join()
    {
        // Repeated calls during Joining, Joined or GoingToMatch do nothing, so at most one join
        // request is outstanding.
        if (State == MatchmakerState.Joined ||
            State == MatchmakerState.Joining ||
            State == MatchmakerState.GoingToMatch)
        {
            return;
        }

        if (WaitingForLeaveRequest())
        {
            _connectAfterLeave = true;
            return;
        }

        _connectAfterLeave = false;

        State = MatchmakerState.Joining;

        if (_stopwatch.IsRunning)
        {
            _stopwatch.Stop();
        }

        _stopwatch.Reset();
        _stopwatch.Start();

        _joinHolder = _apiResource.Join(_gameModes, _gameType, OnMMJoinSuccess, OnMMJoinFailed);
    }

    private bool WaitingForLeaveRequest()
    {
        return Holder.SafeCheck(_leaveHolder);
    }

    private void OnMMJoinSuccess(JoinMatchmakingResponse response)
    {
        _onJoinFailed = null;
        _joinHolder = null;

        // If StopMatchmaking or a disconnect moved the state away from Joining before the response
        // arrived, the success is ignored. Notifications are then not started.
        if (State != MatchmakerState.Joining)
        {
            return; //Means left already
        }

        _eventsNotifier.StartListeningNotifications(this);
        MillisTillEstimatedMatchingFinish = response.MillisTillEstimatedMatchingFinish;

        State = MatchmakerState.Joined;
    }

    private void OnMMJoinFailed(int status, ResponseError code, ErrorMessage message)
    {
        State = MatchmakerState.Idle;
        MillisTillEstimatedMatchingFinish = null;
        _joinHolder = null;

        // The stored failure callback is invoked directly, after the state, estimate and holder
        // have been reset.
        _onJoinFailed();

        AnalyticsUtils.OnMatchmakingFailed(
            code,
            message == null ? string.Empty : message.error,
            "HangarBased");
    }

    /// <summary>
    /// Clears the leave holder before replaying a deferred join. Otherwise WaitingForLeaveRequest
    /// would still report a pending leave and defer it again.
    /// </summary>
    private void OnMMLeaveFinished()
    {
        _leaveHolder = null;
        if (_connectAfterLeave)
        {
            _connectAfterLeave = false;
            Join();
        }
    }

    /// <summary>
    /// A failed leave is handled exactly like a completed one, so a deferred join still proceeds.
    /// </summary>
    private void OnMMLeaveFailed(int code, ResponseError error, ErrorMessage message)
    {
        //Sometimes we fail, but is it important?
        OnMMLeaveFinished();
    }

    private void LeaveMatchmaking()
    {
        // Releases any pending join request through its holder, and drops a deferred join and the
        // time estimate.
        Holder.SafeRelease(ref _joinHolder);
        _joinHolder = null;
        _connectAfterLeave = false;
        MillisTillEstimatedMatchingFinish = null;
        _eventsNotifier.EndListeningNotification();

        // A leave request goes out only when the server may hold this player in the queue, and
        // only if no leave is already pending.
        if (State == MatchmakerState.Joined || State == MatchmakerState.Joining)
        {
            if (!WaitingForLeaveRequest())
            {
                _leaveHolder = _apiResource.Leave(OnMMLeaveFinished, OnMMLeaveFailed);
            }
        }
    }

    public void KickedFromMatchMaking()
    {
        // Busy is not among the states Join rejects, so a later StartMatchmaking still sends a
        // join request.
        State = MatchmakerState.Busy; //We should be banned from joining for ban interval
    }

    public void GoToMatch(GameRoomInfo roomInfo, string analyticsSource)
    {
        // Setting GoingToMatch before leaving makes LeaveMatchmaking send no leave request. It
        // still releases the join holder and stops listening for notifications.
        State = MatchmakerState.GoingToMatch;
        LeaveMatchmaking();

        _stopwatch.Stop();

        // The cast applies before the division, so the result is truncated whole seconds: 2500 ms
        // gives 2.
        _matchLoader.LoadMatchScene(
            roomInfo,
            GetType().ToString(),
            (int)_stopwatch.ElapsedMilliseconds / 1000,
            analyticsSource,
            Game.Match.MatchMakingType.Regular);
    }
}
