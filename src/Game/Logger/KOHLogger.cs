/*
 * Logs team-based and free-for-all network matches. On Start it detects which of three match kinds
 * is running and records the match type, match id and map name. For free-for-all it also records a
 * naming-mode custom parameter. When the log is sent, it makes sure a finished or aborted event
 * exists and marks the match interrupted otherwise. It then requests the territory control result
 * for the stored battle id, keeping the request handle until a callback clears it or OnDestroy
 * releases it. GetMatchFinishedEvent turns the active match model's finish reason and scores into
 * the finished event.
 */
namespace Game.Logger
{
    using System.Collections.Generic;
    using BattleMechs.Client.Message.Battle;
    using BattleMechs.Client.Message.Battle.Event;
    using static BattleMechs.Client.RestApiClient;
    using Game.Core;
    using Game.Match;
    using JsonFx.Json;
    using UnityEngine.SceneManagement;

    public class KOHLogger : NetMatchLogger
    {
        /// <summary>
        /// This is the handle of the pending territory control request. Both callbacks set it to
        /// null, and OnDestroy passes it to Holder.SafeRelease.
        /// </summary>
        private Holder _territoryControlResult;
        /// <summary>
        /// Start sets this from the concrete match class. If the match is none of the three handled
        /// kinds, it keeps the enum's default value.
        /// </summary>
        private MatchType _matchType;

        public KOHLogger()
        {
        }

        public override MatchType MatchType
        {
            get { return _matchType; }
        }

        protected override void Start()
        {
            base.Start();

            // A new dictionary is created on each Start, and only the free-for-all branch adds an
            // entry, so the other kinds report an empty set.
            MatchCustomParams = new Dictionary<string, string>();

            INetworkMatch match = null;
            if (Game.Match.Match.instance is KOHMatch)
            {
                match = (KOHMatch)Game.Match.Match.instance;
                _matchType = MatchType.KOH;
            }
            else if (Game.Match.Match.instance is KingOfTheHillMatch)
            {
                match = (KingOfTheHillMatch)Game.Match.Match.instance;
                _matchType = MatchType.KingOfTheHill;
            }
            else if (Game.Match.Match.instance is FreeForAllMatch)
            {
                match = (FreeForAllMatch)Game.Match.Match.instance;
                _matchType = MatchType.FreeForAll;

				// The match variable is typed as INetworkMatch, so it is cast back to reach the
				// free-for-all model.
				var ffaNamingMode = (match as FreeForAllMatch).FreeForAllModel.NamingMode;
                MatchCustomParams.Add("ffaNamingModeKey", ffaNamingMode);
            }

            // For an unrecognised match kind, the log id, the map name and lastBattleId all stay
            // untouched.
            if (match == null)
            {
                return;
            }

            _log.id = match.MatchId;
            _log.mapName = SceneManager.GetActiveScene().name;

            // SendMatchLog reads this static field to request the territory control result.
            MatchLogger.lastBattleId = match.MatchId;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Holder.SafeRelease(ref _territoryControlResult);
        }

        /// <summary>
        /// Returns true when a finished or aborted event is already logged; a finished event also
        /// marks the match completed. Otherwise it logs a new aborted event for the local player
        /// and returns false.
        /// </summary>
        private bool CheckMatchFinishedEvent()
        {
            if (GetEvents<BattleFinishedEvent>().Count <= 0)
            {
                if (GetEvents<BattleAbortedEvent>().Count > 0)
                {
                    return true;
                }
                // The cause is DISCONNECT when Photon reports no connection and NORMAL when it
                // does.
                var abortedEvent = new BattleAbortedEvent
                {
                    playerId = _playerActorId,
                    abortCause = (PhotonNetwork.connected) ? "NORMAL" : "DISCONNECT"
                };

                AddEvent(abortedEvent);
                return false;
            }

            _matchCompleted = true;
            return true;
        }

        protected override void SendMatchLog()
        {
            base.SendMatchLog();

            // A false result means no finished event existed and an aborted event was just added.
            if (!CheckMatchFinishedEvent())
            {
                _matchInterupted = true;
            }

            // Both the success and error callbacks clear the handle before forwarding, so
            // OnDestroy only has a non-null handle while a request is still pending.
            _territoryControlResult = BattleResource.TerritoryControlResult(MatchLogger.lastBattleId,
                (response) =>
                {
                    _territoryControlResult = null;
                    BattleResultMessageRecieved(response);
                },
                (errorCode, error, errorMsg) =>
                {
                    _territoryControlResult = null;
                    BattleResultMessageError(errorCode, error, errorMsg);
                });
        }

        /// <summary>
        /// Both scores stay -1 for free-for-all matches and for unknown match kinds. For unknown
        /// kinds the reason also stays None.
        /// </summary>
        protected override BattleFinishedEvent GetMatchFinishedEvent(MatchState newMatchState)
        {
            var reason = KOHGame.FinishReason.None;
            var friendsScore = -1;
            var enemiesScore = -1;

            if (Game.Match.Match.instance is KOHMatch)
            {
                var koh = Game.Match.Match.instance as KOHMatch;
                reason = koh.kohGame.finishReason;
                friendsScore = koh.kohGame.friendsScore;
                enemiesScore = koh.kohGame.foesScore;
            }
            else if (Game.Match.Match.instance is KingOfTheHillMatch)
            {
                var koh = Game.Match.Match.instance as KingOfTheHillMatch;
                reason = koh.KingOfTheHillModel.FinishReason;
                friendsScore = koh.KingOfTheHillModel.FriendsScore;
                enemiesScore = koh.KingOfTheHillModel.EnemiesScore;
            }
            else if (Game.Match.Match.instance is FreeForAllMatch)
            {
                var koh = Game.Match.Match.instance as FreeForAllMatch;
                reason = koh.FreeForAllModel.FinishReason;
            }

            // Draw and Victory map directly; every other match state, not only Defeat, is reported
            // as DEFEAT.
            var finishedEvent = new BattleFinishedEvent
            {
                result = (newMatchState == MatchState.Draw)
                    ? global::BattleMechs.Client.Message.Battle.Event.BattleResult.DRAW
                    : (newMatchState == MatchState.Victory)
                        ? global::BattleMechs.Client.Message.Battle.Event.BattleResult.VICTORY
                        : global::BattleMechs.Client.Message.Battle.Event.BattleResult.DEFEAT
            };

            // None and any unlisted reason leave finishType at its default value.
            switch (reason)
            {
                case KOHGame.FinishReason.Kills:
                    finishedEvent.finishType = FinishType.BYKILLS;
                    break;
                case KOHGame.FinishReason.Scores:
                    finishedEvent.finishType = FinishType.BYSCORES;
                    break;
                case KOHGame.FinishReason.Timeout:
                    finishedEvent.finishType = FinishType.BYTIME;
                    break;
            }
            finishedEvent.ownTeamScore = friendsScore;
            finishedEvent.foreignTeamScore = enemiesScore;

            return finishedEvent;
        }
    }
}
