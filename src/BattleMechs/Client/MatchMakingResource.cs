/*
 * Joins and leaves matchmaking through ApplicationContext.HangarClient, which satisfies
 * IMatchmakingResource. Each call returns a holder that can cancel the request.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
	public class MatchMakingResource : AbstractResource, IMatchmakingResource
	{
		public MatchMakingResource() : base("matchmaking")
		{
		}

		#region IMatchmakingResource implementation

		public Holder Join(List<GameMode> gameModes, GameType? gameType, Action<JoinMatchmakingResponse> onSuccess,
			ErrorCallback onError)
		{
			var requestObject = new JoinMatchmakingRequest() {AllowedGameModes = gameModes, GameType = gameType};
			// Join sets the requireSession argument to true and Leave keeps the default false. A
			// null gameType leaves the type unset in the request.
			return ApplicationContext.HangarClient.Request("matchmaking/join", requestObject, onSuccess, onError, true);
		}

		public Holder Leave(Action onSuccess, ErrorCallback onError)
		{
			return ApplicationContext.HangarClient.Request("matchmaking/leave", null, onSuccess, onError);
		}
		#endregion
	}
}
