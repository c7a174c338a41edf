/*
 * Logs a team deathmatch. Start copies the current TDMMatch id into the log, this logger and the
 * shared last-battle id. When the log is sent, the events are checked for a finish or abort
 * record, and an abort is added if neither exists. Then the territory-control result is requested
 * for the stored id. Both the response and the error callback clear the request holder before
 * passing on to the base logger's handlers.
 */
namespace Game.Logger
{
	using BattleMechs.Client;
	using BattleMechs.Client.Message;
	using BattleMechs.Client.Message.Battle;
	using BattleMechs.Client.Message.Battle.Event;
	using BattleMechs.Client.Message.Chest;
	using Game.Core;
	using Game.Logger;
	using Game.Match;
	using System;
	using System.Linq;
	using UnityEngine;

	/// <summary>
	/// Deathmatch-like logger.
	/// </summary>
	public class TDMLogger : NetMatchLogger
	{
		/// <summary>
		/// Non-null only while the territory-control request is in flight, because both callbacks
		/// reset it.
		/// </summary>
		private Holder _territoryControlResult;
		private string _matchId;

		public override MatchType MatchType
		{
			get
			{
				return MatchType.TDM;
			}
		}

		protected override void Start()
		{
			base.Start();

			// If the current match is not a TDMMatch, the method returns early. The log id and
			// _matchId then stay unset, and the later result request goes out with that unset id.
			var tdmMatch = Game.Match.Match.instance as TDMMatch;
			if (tdmMatch == null)
			{
				Debug.LogError("[TDMLogger] null tdm match");
				return;
			}

			_log.id = tdmMatch.MatchId;
			this._matchId = tdmMatch.MatchId;

			MatchLogger.lastBattleId = tdmMatch.MatchId;
		}

		/// <summary>
		/// Returns true when a finish event exists, marking the match completed, or when an abort
		/// event already exists. In the abort case the completed flag is left untouched. Otherwise
		/// it logs an abort whose cause is NORMAL while Photon is still connected and DISCONNECT if
		/// not, then returns false.
		/// </summary>
		private bool CheckMatchFinishedEvent()
		{
			if (this.GetEvents<BattleFinishedEvent>().Count <= 0)
			{
				if (this.GetEvents<BattleAbortedEvent>().Count > 0)
				{
					return true;
				}

				BattleAbortedEvent battleAbortedEvent = new BattleAbortedEvent
				{
					playerId = this._playerActorId,
					abortCause = PhotonNetwork.connected? "NORMAL": "DISCONNECT"
				};

				this.AddEvent(battleAbortedEvent);

				return false;
			}

			this._matchCompleted = true;

			return true;
		}

		protected override void SendMatchLog()
		{
			base.SendMatchLog();

			// The base call only unsubscribes and keeps the last mech damage; it sends nothing, so
			// the abort event and the interrupted flag are set before any request goes out.
			if (!CheckMatchFinishedEvent())
			{
				this._matchInterupted = true;
			}

			_territoryControlResult = RestApiClient.BattleResource.TerritoryControlResult(
				_matchId,
				(BattleResultMessage response) =>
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
		/// Draw maps to DRAW and Victory to WIN. Every other state maps to LOSE. The finish type
		/// comes from the match's finish reason; a reason not listed leaves finishType at its
		/// default.
		/// </summary>
		protected override BattleFinishedEvent GetMatchFinishedEvent(MatchState newMatchState)
		{
			var kohMatch = Game.Match.Match.GetInstance<TDMMatch>();

			var matchEvent = new BattleFinishedEvent
			{
				result =
					newMatchState == MatchState.Draw ? BattleResult.DRAW
					: (newMatchState == MatchState.Victory ? BattleResult.WIN : BattleResult.LOSE)
			};

			switch (kohMatch.FinishReason)
			{
				case KOHGame.FinishReason.Kills:
					matchEvent.finishType = FinishType.KILLS;
					break;
				case KOHGame.FinishReason.Scores:
					matchEvent.finishType = FinishType.SCORE;
					break;
				case KOHGame.FinishReason.Timeout:
					matchEvent.finishType = FinishType.TIME;
					break;
			}

			this._matchCompleted = true;

			return matchEvent;
		}
	}
}
