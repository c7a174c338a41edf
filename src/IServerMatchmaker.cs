/*
 * Server-side matchmaking: start for a list of game modes and a game type, stop, go to a found
 * room, handle kicks and disconnects, and publish state changes.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using System;
using System.Collections.Generic;

public interface IServerMatchmaker
{
    event Action<MatchmakerState> MatchmakerStateChangedEvent;
    
    /// <summary>
    /// Nullable, so the absence of a finish estimate can be reported.
    /// </summary>
    System.Nullable<long> MillisTillEstimatedMatchingFinish { get; }

    MatchmakerState State { get; }

	void StopMatchmaking();

	/// <summary>
	/// Failure is reported only through onFailed; progress is reported through
	/// MatchmakerStateChangedEvent.
	/// </summary>
	void StartMatchmaking (List<GameMode> gameModes, GameType gameType, Action onFailed);

	/// <summary>
	/// analyticsSource is a string passed along with the room info.
	/// </summary>
	void GoToMatch (GameRoomInfo roomInfo, string analyticsSource);

	void KickedFromMatchMaking ();

	void Dispose ();

	void HandleDisconnect();
}
