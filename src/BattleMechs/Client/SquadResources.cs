/*
 * Sends squad actions through ApplicationContext.HangarClient to squads-v2 paths instead of
 * through the base class's request methods, so the "squad" name given to the base constructor is
 * not part of these paths. Each method builds one request object from its arguments and returns
 * the Holder from HangarClient.Request. Create, AcceptInvite and Get pass typed responses to
 * onSuccess; the others report success with a plain callback. Leave, Invite, CancelInvite, Kick,
 * ChangeLeader, Get, JoinMatchmaking and LeaveMatchmaking pass false as the last argument to
 * Request, while Create, AcceptInvite, RejoinAfterBattle and RejectInvite leave it at its default.
 */
using System.Collections.Generic;

using Game.Core;

using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Api.V1.Matchmaking2;

namespace BattleMechs.Client
{
	public class SquadResources : AbstractResource
	{
		public SquadResources()
			: base("squad")
		{
		}

		/// <summary>
		/// The fallback level goes into the request's Level field; AcceptInvite and
		/// RejoinAfterBattle send it the same way.
		/// </summary>
		public Holder Create(int fallbackMatchmakingLevel, System.Action<CreateSquadResponse> onSuccess, ErrorCallback onError)
		{
			var request = new CreateSquadRequest
			{
				Level = fallbackMatchmakingLevel
			};
			return ApplicationContext.HangarClient.Request<CreateSquadResponse>("squads-v2/create", request, onSuccess, onError);
		}

		public Holder AcceptInvite(string squadID, int fallbackMatchmakingLevel, System.Action<JoinSquadResponse> onSuccess, ErrorCallback onError)
		{
			var request = new AcceptSquadInviteRequest
			{
				SquadId = squadID,
				Level = fallbackMatchmakingLevel
			};
			return ApplicationContext.HangarClient.Request<JoinSquadResponse>("squads-v2/accept-invite", request, onSuccess, onError);
		}

		public Holder Leave(string squadID, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new LeaveSquadRequest
			{
				SquadId = squadID
			};
			return ApplicationContext.HangarClient.Request("squads-v2/leave", request, onSuccess, onError, false);
		}

		/// <summary>
		/// The request carries the relation between the two players along with the squad and player
		/// ids.
		/// </summary>
		public Holder Invite(string playerID, string squadID, Relation relation, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new InviteSquadMemberRequest
			{
				SquadId = squadID,
				PlayerId = playerID,
				Relation = relation
			};
			return ApplicationContext.HangarClient.Request("squads-v2/invite", request, onSuccess, onError, false);
		}

		/// <summary>
		/// GameId ties the rejoin to the battle just played, together with the squad id and
		/// fallback level.
		/// </summary>
		public Holder RejoinAfterBattle(string squadID, string gameId, int fallbackMatchmakingLevel, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new RejoinSquadAfterBattleRequest
			{
				SquadId = squadID,
				GameId = gameId,
				Level = fallbackMatchmakingLevel
			};
			return ApplicationContext.HangarClient.Request("squads-v2/rejoin-after-battle", request, onSuccess, onError);
		}

		/// <summary>
		/// Unlike the other methods, the rejection reason comes after the callbacks in the
		/// parameter list, so callers must pass it last.
		/// </summary>
		public Holder RejectInvite(string squadID, System.Action onSuccess, ErrorCallback onError, InviteRejectionReason reason)
		{
			var request = new RejectSquadInviteRequest
			{
				SquadId = squadID,
				Reason = reason,
			};
			return ApplicationContext.HangarClient.Request("squads-v2/reject-invite", request, onSuccess, onError);
		}

		public Holder CancelInvite(string squadID, string playerId, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new CancelSquadInviteRequest
			{
				SquadId = squadID,
				PlayerId = playerId
			};
			return ApplicationContext.HangarClient.Request("squads-v2/cancel-invite", request, onSuccess, onError, false);
		}

		public Holder Kick(string squadID, string playerID, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new KickSquadMemberRequest
			{
				SquadId = squadID,
				PlayerId = playerID
			};
			return ApplicationContext.HangarClient.Request("squads-v2/kick", request, onSuccess, onError, false);
		}

		public Holder ChangeLeader(string squadID, string playerID, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new ChangeSquadLeaderRequest
			{
				SquadId = squadID,
				PlayerId = playerID
			};
			return ApplicationContext.HangarClient.Request("squads-v2/change-leader", request, onSuccess, onError, false);
		}

		public Holder Get(string squadID, System.Action<GetSquadResponse> onSuccess, ErrorCallback onError)
		{
			var request = new GetSquadRequest
			{
				SquadId = squadID
			};
			return ApplicationContext.HangarClient.Request<GetSquadResponse>("squads-v2/get", request, onSuccess, onError, false);
		}

		/// <summary>
		/// The game mode list is assigned to the request as is, not copied.
		/// </summary>
		public Holder JoinMatchmaking(string squadID, List<GameMode> gameModes, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new JoinSquadMatchmakingRequest
			{
				AllowedGameModes = gameModes,
				SquadId = squadID
			};
			return ApplicationContext.HangarClient.Request("squads-v2/join-matchmaking", request, onSuccess, onError, false);
		}

		public Holder LeaveMatchmaking(string squadID, System.Action onSuccess, ErrorCallback onError)
		{
			var request = new LeaveSquadMatchmakingRequest
			{
				SquadId = squadID
			};
			return ApplicationContext.HangarClient.Request("squads-v2/leave-matchmaking", request, onSuccess, onError, false);
		}

	}
}
