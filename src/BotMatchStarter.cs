/*
 * Runs matchmaking locally for bot matches. StartMatchmaking starts a coroutine on the shared
 * application runner that waits Player.botMatchmakingDelay seconds. It then loads the KOH bot
 * match scene with a room info built here, of quick type on a fixed map. StopMatchmaking and
 * Dispose cancel the pending wait.
 */
using Game.Core;
using Game.Match;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleMechs.Client.Api.V1.Matchmaking2;

public class BotMatchStarter : IServerMatchmaker {

    private Coroutine _startMatchDelayRoutine;
    private float _secondsToWait;
    private string _mapName = "Springfield";

    public MatchmakerState State { get; private set; }

    public long? MillisTillEstimatedMatchingFinish { get { return null; } }

    public event System.Action<MatchmakerState> MatchmakerStateChangedEvent;

    public void StartMatchmaking(GameMode gameMode, System.Action onFailed) {
        // onFailed is called when bot matches are unavailable; the state is never changed.
        if (!Player.IsBotMatchAvailable) {
            if (onFailed != null) {
                onFailed();
            }
            return;
        }
        _startMatchDelayRoutine = ApplicationContext.CoroutineRunner.Start(BotMatchStartDelayCoroutine(gameMode));
    }

    public void StartMatchmaking(List<GameMode> gameModes, GameType gameType, System.Action onFailed) {
        // The mode list and game type are ignored, and Dm is used.
        StartMatchmaking(GameMode.Dm, onFailed);
    }

    public void StopMatchmaking() {
        // Only the most recently started routine is tracked, so it is the one stopped.
        if (_startMatchDelayRoutine != null) {
            ApplicationContext.CoroutineRunner.Stop(_startMatchDelayRoutine);
        }
    }

    public void GoToMatch(BattleMechs.Client.Api.V1.Matchmaking2.GameRoomInfo fakeGameRoom, string analyticsSource) {
        ApplicationContext.MatchLoaderService.LoadMatchScene(fakeGameRoom, GetType().ToString(), (int)_secondsToWait / 1000, "Matches/KOHBotMatch", analyticsSource, MatchMakingType.Regular);
    }

    public void KickedFromMatchMaking() {
    }

    public void Dispose() {
        StopMatchmaking();
    }

    public void HandleDisconnect() {
    }

    IEnumerator BotMatchStartDelayCoroutine(GameMode gamdeMode) {
        // Availability is checked again when the routine runs; if it is false, no match is loaded.
        if (Player.IsBotMatchAvailable) {
            _secondsToWait = Player.botMatchmakingDelay;
            yield return new WaitForSeconds(_secondsToWait);
        }
        else {
            yield break;
        }
        GoToMatch(new GameRoomInfo {
            GameMode = gamdeMode,
            GameType = GameType.Quick,
            Location = _mapName
        },
            ApplicationContext.RuntimeStorageService.MatchMakingAnalyticsSource);
    }
}
