/*
 * Service owning a REST matchmaker and a bot-match starter. Both are created in Begin and disposed
 * in End. StartMatchmaking can first start a bot match, depending on server parameters, and then
 * joins the regular queue. A failed join or a lost hangar connection schedules one delayed retry
 * through a coroutine. Reaching Joined cancels that retry and subscribes to connection-lost mail;
 * any other state unsubscribes. Every state change of the regular matchmaker is forwarded through
 * OnMatchmakerStateChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Deserializer;
using BattleMechs.Client.Message;
using Game;
using Game.Core;
using Game.Mail;
using Game.Match;
using Solvovel;
using I2.Loc;
using Photon;
using UnityEngine;

public class MatchMakingController : Service, IMailSubscriber<HangarClientConnectionLost>
{
    public const string TDMMatchPrefabPath = "Matches/TDMMatch";
    public const string DominationPrefabPath = "Matches/KOHMatch";
    public const string BotMatchPrefabPath = "Matches/KOHBotMatch";
    public const string KingOfTheHillPrefabPath = "Matches/KingOfTheHillMatch";
    public const string FreeForAllPrefabPath = "Matches/FreeForAllMatch";

    public const string LevelPropertyName = "level";

    /// <summary>
    /// Starts with a no-op handler, so MatchmakerStateChanged can raise it without a null check.
    /// </summary>
    public event Action<MatchmakerState> OnMatchmakerStateChanged = a => {};

    private IServerMatchmaker _matchmaker;
    private IServerMatchmaker _botMatchmaker;

    /// <summary>
    /// Replaced by a fresh Repeater each time a retry is scheduled. Every retry therefore waits the
    /// first timeout that Repeater yields.
    /// </summary>
    private Repeater _reconnectionRepeater = new Repeater();
    private Coroutine _retryJoinCoroutine;

    public override void Begin()
    {
        _matchmaker = new HangarClientBasedMatchmaker(new MatchMakingEventsNotifier(), RestApiClient.MatchMakingResource, ApplicationContext.MatchLoaderService);
        _matchmaker.MatchmakerStateChangedEvent += MatchmakerStateChanged;

        _botMatchmaker = new BotMatchStarter();
    }

    public override void End()
    {
        StopRetryCoroutine();

        if (_matchmaker != null)
        {
            _matchmaker.MatchmakerStateChangedEvent -= MatchmakerStateChanged;
            _matchmaker.Dispose();
            _matchmaker = null;
        }
        if (_botMatchmaker != null)
        {
            _botMatchmaker.Dispose();
            _botMatchmaker = null;
        }
        UnsubscribeDropDetection();
    }

    public void StartMatchmaking()
    {
        // With the new bot matching off and a bot match available, the bot starter runs with no
        // failure callback. If matches with players are disabled before bots, the regular queue is
        // not joined at all.
        if (!Player.serverCustomParamsData.NewBotsMatching && Player.IsBotMatchAvailable)
        {
            _botMatchmaker.StartMatchmaking(MenuContext.MatchmakingController.GameModes, GameType.BOT_GAME, null);
            if (Player.serverCustomParamsData.disabledMatchesWithPlayersBeforeBots)
            {
                return;
            }
        }

        _matchmaker.StartMatchmaking(MenuContext.MatchmakingController.GameModes, MenuContext.MatchmakingController.GameType, OnStartMatchmakingFailed);
    }

    public void StopMatchmaking()
    {
        // The pending retry is stopped first, so it cannot rejoin the queue after this stop.
        StopRetryCoroutine();

        _botMatchmaker.StopMatchmaking();
        _matchmaker.StopMatchmaking();
    }

    public MatchmakerState State
    {
        get { return _matchmaker.State; }
    }

    public long? MillisTillEstimatedMatchingFinish
    {
        get { return _matchmaker.MillisTillEstimatedMatchingFinish; }
    }

    /// <summary>
    /// Returns 0 when there is no Photon player or no level property. Unboxing with (int) requires
    /// that the stored value is an int.
    /// </summary>
    public static int GetPlayerLevel()
    {
        var player = PhotonNetwork.player;
        if (player == null)
        {
            return 0;
        }

        var level = PhotonNetwork.player.customProperties[LevelPropertyName];
        if (level != null)
        {
            return (int) level;
        }

        return 0;
    }

    /// <summary>
    /// Arrives only while subscribed, which happens only in Joined. HandleDisconnect sets Idle, and
    /// that state change unsubscribes before the retry is scheduled.
    /// </summary>
    public void MailReceived(HangarClientConnectionLost message)
    {
        _matchmaker.HandleDisconnect();
        OnStartMatchmakingFailed();
    }

    private IEnumerator RetryJoinMatchmaking()
    {
        // The Idle check happens once, before the wait. The retry then rejoins using this
        // controller's own GameModes and GameType, not the MenuContext values used by
        // StartMatchmaking.
        if (_matchmaker.State == MatchmakerState.Idle)
        {
            yield return new WaitForSeconds(_reconnectionRepeater.NextTimeout());

            _matchmaker.StartMatchmaking(GameModes, GameType, OnStartMatchmakingFailed);
        }
    }

    private void StartRetryCoroutine()
    {
        _reconnectionRepeater = new Repeater();
        _retryJoinCoroutine = ApplicationContext.CoroutineRunner.Start(RetryJoinMatchmaking());
    }

    private void StopRetryCoroutine()
    {
        if (_retryJoinCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_retryJoinCoroutine);
            _retryJoinCoroutine = null;
        }
    }

    /// <summary>
    /// Stopping before starting keeps at most one retry coroutine alive.
    /// </summary>
    private void OnStartMatchmakingFailed()
    {
        StopRetryCoroutine();

        StartRetryCoroutine();
    }

    private void MatchmakerStateChanged(MatchmakerState newState)
    {
        if (newState == MatchmakerState.Joined)
        {
            SubscribeDropDetection();
            StopRetryCoroutine();
        }
        else
        {
            UnsubscribeDropDetection();
        }

        OnMatchmakerStateChanged(newState);
    }

    private void SubscribeDropDetection()
    {
        MailMessenger.Subscribe<HangarClientConnectionLost>(this);
    }

    private void UnsubscribeDropDetection()
    {
        MailMessenger.Unsubscribe<HangarClientConnectionLost>(this);
    }

    public GameType GameType { get; set; }
    public List<GameMode> GameModes { get; set; }
}
