/*
 * Wraps the duel endpoints of the hangar service. Each public method packs its arguments into one
 * request object from the Duels API namespace, sends it through
 * ApplicationContext.HangarClient.Request under a fixed "v1/duels/..." path and returns the Holder
 * that call gives back. The class keeps no state, so the duel id each caller passes is what ties
 * invites, team changes, readiness and leaving to one duel. Results reach the caller only through
 * the onSuccess or onFailure callbacks. A few callbacks carry a typed response and the rest are a
 * bare Action.
 */
using Game.Core;
using BattleMechs.Client.Api.V1.Duels;
using RestClient;
using RSG;
using RSG.Promises;

namespace BattleMechs.Client
{
    public class DuelsResource : AbstractResource
    {
        /// <summary>
        /// The "duel" name goes to the AbstractResource constructor, but every method below spells
        /// out its own full path and calls HangarClient directly rather than the base helpers.
        /// </summary>
        public DuelsResource()
            : base("duel")
        {
        }

        /// <summary>
        /// The request carries no fields, so what the new duel looks like comes back only in the
        /// CreateDuelResponse given to onSuccess.
        /// </summary>
        public Holder CreateDuel(System.Action<CreateDuelResponse> onSuccess, ErrorCallback onFailure)
        {
            var request = new CreateDuelRequest();

            return ApplicationContext.HangarClient.Request($"v1/duels/create", request, onSuccess, onFailure);
        }

        /// <summary>
        /// Opponent and mate invites send the same three fields (duel, invited player and Relation)
        /// and differ only in request type and path. CreateMateInvite below mirrors this method.
        /// </summary>
        public Holder CreateOpponentInvite(string id, string playerId, Relation relation, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new InviteDuelOpponentRequest() { DuelId = id, PlayerId = playerId, Relation = relation };

            return ApplicationContext.HangarClient.Request($"v1/duels/invite-opponent", request, onSuccess, onFailure);
        }

        public Holder CreateMateInvite(string id, string playerId, Relation relation, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new InviteDuelMateRequest() { DuelId = id, PlayerId = playerId, Relation = relation };

            return ApplicationContext.HangarClient.Request($"v1/duels/invite-mate", request, onSuccess, onFailure);
        }

        /// <summary>
        /// Accepting an opponent invite needs only the duel id, while AcceptMateInvite also names
        /// the team to join. Both hand back a JoinDuelResponse.
        /// </summary>
        public Holder AcceptOpponentInvite(string id, System.Action<JoinDuelResponse> onSuccess, ErrorCallback onFailure)
        {
            var request = new AcceptDuelOpponentInviteRequest() { DuelId = id };

            return ApplicationContext.HangarClient.Request($"v1/duels/accept-opponent-invite", request, onSuccess, onFailure);
        }

        public Holder AcceptMateInvite(string id, int teamId,  System.Action<JoinDuelResponse> onSuccess, ErrorCallback onFailure)
        {
            var request = new AcceptDuelMateInviteRequest() { DuelId = id, TeamId = teamId };

            return ApplicationContext.HangarClient.Request($"v1/duels/accept-mate-invite", request, onSuccess, onFailure);
        }

        /// <summary>
        /// The rejection reason travels with the request. The mate variant also carries the team
        /// id, in the same way as AcceptMateInvite.
        /// </summary>
        public Holder RejectOpponentInvite(string id, InviteRejectionReason reason, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new RejectDuelOpponentInviteRequest() { DuelId = id, Reason = reason };

            return ApplicationContext.HangarClient.Request($"v1/duels/reject-opponent-invite", request, onSuccess, onFailure);
        }

        public Holder RejectMateInvite(string id, int teamId, InviteRejectionReason reason, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new RejectDuelMateInviteRequest() { DuelId = id, Reason = reason, TeamId = teamId };

            return ApplicationContext.HangarClient.Request($"v1/duels/reject-mate-invite", request, onSuccess, onFailure);
        }

        /// <summary>
        /// Cancelling an opponent invite names only the duel, whereas CancelMateInvite also names
        /// the invited player, so mate invites are picked out per player.
        /// </summary>
        public Holder CancelOpponentInvite(string id, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new CancelDuelOpponentInviteRequest() { DuelId = id };

            return ApplicationContext.HangarClient.Request($"v1/duels/cancel-opponent-invite", request, onSuccess, onFailure);
        }

        public Holder CancelMateInvite(string id, string playerId, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new CancelDuelMateInviteRequest() { DuelId = id, PlayerId = playerId };

            return ApplicationContext.HangarClient.Request($"v1/duels/cancel-mate-invite", request, onSuccess, onFailure);
        }

        /// <summary>
        /// This is the only call here that returns duel state, in the GetDuelResponse passed to
        /// onSuccess.
        /// </summary>
        public Holder GetDuel(string id, System.Action<GetDuelResponse> onSuccess, ErrorCallback onFailure)
        {
            var request = new GetDuelRequest() { DuelId = id };

            return ApplicationContext.HangarClient.Request($"v1/duels/get", request, onSuccess, onFailure);
        }

        /// <summary>
        /// KickMate and ChangeDuelTeamLeader both pick their target by playerId within the given
        /// duel.
        /// </summary>
        public Holder KickMate(string id, string playerId, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new KickDuelMateRequest() { DuelId = id, PlayerId = playerId };

            return ApplicationContext.HangarClient.Request($"v1/duels/kick", request, onSuccess, onFailure);
        }

        public Holder ChangeDuelTeamLeader(string id, string playerId, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new ChangeDuelTeamLeaderRequest() { DuelId = id, PlayerId = playerId };

            return ApplicationContext.HangarClient.Request($"v1/duels/change-team-leader", request, onSuccess, onFailure);
        }

        /// <summary>
        /// Ready and unready send only the duel id, so the request names no team or player.
        /// </summary>
        public Holder SetTeamReadyFlag(string id, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new SetDuelTeamReadyRequest() { DuelId = id };

            return ApplicationContext.HangarClient.Request($"v1/duels/ready", request, onSuccess, onFailure);
        }

        public Holder SetTeamUnreadyFlag(string id, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new SetDuelTeamUnreadyRequest() { DuelId = id };

            return ApplicationContext.HangarClient.Request($"v1/duels/unready", request, onSuccess, onFailure);
        }

        public Holder LeaveDuel(string id, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new LeaveDuelRequest() { DuelId = id };

            return ApplicationContext.HangarClient.Request($"v1/duels/leave", request, onSuccess, onFailure);
        }

        /// <summary>
        /// This posts to set-duel-preferences with both the location and an optional Matchmaking2
        /// GameMode. A null gameMode leaves GameMode null in the request.
        /// </summary>
        public Holder SetDuelLocation(string id, string location, BattleMechs.Client.Api.V1.Matchmaking2.GameMode? gameMode, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new SetDuelPreferencesRequest() { DuelId = id, Location = location, GameMode = gameMode };

            return ApplicationContext.HangarClient.Request($"v1/duels/set-duel-preferences", request, onSuccess, onFailure);
        }

        /// <summary>
        /// The request pairs the duel id with the game id of the battle that is being rejoined
        /// from.
        /// </summary>
        public Holder RejoinAfterBatlle(string duelId, string gameId, System.Action onSuccess, ErrorCallback onFailure)
        {
            var request = new RejoinDuelAfterBattleRequest() { DuelId = duelId, GameId = gameId };

            return ApplicationContext.HangarClient.Request($"v1/duels/rejoin-after-battle", request, onSuccess, onFailure);
        }
    }
}
