/*
 * Loads a match scene for a game room, given a source, matchmaking time and analytics source.
 */
using Game.Logger;
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Match;

namespace Game.Core
{
	public interface IMatchLoaderService
	{
		void LoadMatchScene(GameRoomInfo roomInfo, string source, int mmTime, string matchPrefab, string analyticsSource, MatchMakingType mmType = MatchMakingType.Regular);
		/// <summary>
		/// Same call without a matchPrefab argument. Both overloads default mmType to Regular.
		/// </summary>
		void LoadMatchScene(GameRoomInfo roomInfo, string source, int mmTime, string analyticsSource, MatchMakingType mmType = MatchMakingType.Regular);
	}
}
