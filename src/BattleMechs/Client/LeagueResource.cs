/*
 * Sends league queries straight to ApplicationContext.HangarClient under fixed "leagues/..."
 * paths, instead of using the base class helpers. Each call returns the RequestHolder from
 * HangarClient.Request, and that holder can cancel the request. Responses are deserialized into
 * the generic type implied by the success callback.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public class LeagueResource : AbstractResource
	{
		public LeagueResource() : base("league")
		{
		}

		public global::Game.Core.Holder GetTopPlayersScoreboard(Action<DivisionScoreboard> onSuccess, ErrorCallback onError)
		{
			// A null request object is not serialized, so HangarClient sends this request with no
			// data parameter.
			return global::Game.Core.ApplicationContext.HangarClient.Request("leagues/GetTopPlayersScoreboard", null, onSuccess, onError);
		}

		public global::Game.Core.Holder GetPlayersScoreboard(List<string> playerIds, Action<DivisionScoreboard> onSuccess, ErrorCallback onError)
		{
			// The ids go out as the command's profile list; the reply is one combined scoreboard,
			// not one per player.
			var requestObj = new GetPlayersScoreboardCommand() { ProfilesIds = playerIds };
			return global::Game.Core.ApplicationContext.HangarClient.Request("leagues/GetPlayersScoreboard", requestObj, onSuccess, onError);
		}

		public global::Game.Core.Holder GetCurrentDivisionScoreboard(Action<DivisionScoreboard> onSuccess, ErrorCallback onError)
		{
			return global::Game.Core.ApplicationContext.HangarClient.Request("leagues/GetCurrentDivisionScoreboard", null, onSuccess, onError);
		}

		public global::Game.Core.Holder GetDivisions(Action<List<DivisionInfo>> onSuccess, ErrorCallback onError)
		{
			return global::Game.Core.ApplicationContext.HangarClient.Request("leagues/GetDivisions", null, onSuccess, onError);
		}

		public global::Game.Core.Holder GetEndSeasonTransaction(Action<EndSeasonTransaction> onSuccess, ErrorCallback onError)
		{
			return global::Game.Core.ApplicationContext.HangarClient.Request("leagues/GetEndSeasonTransaction", null, onSuccess, onError);
		}

		public global::Game.Core.Holder CheatAddScore(int place, bool winner, int iterations, Action onSuccess, ErrorCallback onError)
		{
			// Only place, winner and iterations come from the caller. Squad play is always false
			// and the mode is always Pool1x8.
			var request = new CheatBattleCommand() { Place = place, Winner = winner, Iterations = iterations, BattleInSquad = false, GameMode = Api.V1.Matchmaking2.GameMode.Pool1x8 };
			return global::Game.Core.ApplicationContext.HangarClient.Request("leagues/CheatBattle", request, onSuccess, onError);
		}
	}
}
