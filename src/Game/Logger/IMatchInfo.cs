/*
 * Record of one played match: battle and player ids, matchmaking and match types, actor names, log
 * and results, and battle events filtered by type. Final scores are requested and stopped through
 * separate calls, and result and error events report the outcome.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Battle.Event;
using Game.Match;

namespace Game.Logger
{
	public interface IMatchInfo
	{
		string battleId { get; }
		bool battleCompleted { get; }
		event Action<BattleResultInfo> battleResultRecievedEvent;
		event Action<BattleResultInfo> intermediateBattleResultRecievedEvent;
		event Action battleResultErrorEvent;
		BattleResultInfo battleResult { get; }
		string playerId { get; }
		string playerTeamId { get; }
		MatchMakingType MmType { get; }
		MatchType MatchType { get; }
		Dictionary<string, string> actorsNames { get; }
		BattleLog log { get; }
		BattleResultMessage matchResult { get; }
		/// <summary>
		/// Returns the battle events of the requested BattleEvent subtype.
		/// </summary>
		List<T> GetEvents<T>() where T : BattleEvent;
		void GetFinalScores();
		void StopGetFinalScores();
		Dictionary<string, string> MatchCustomParams { get; }
	}
}
