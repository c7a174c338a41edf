/*
 * A player's squad: its id, counts, slots and battle status, membership and leadership queries,
 * and server actions for kicking, cancelling invites, changing leader, matchmaking, refreshing and
 * leaving.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Api.V1.Matchmaking2;

public interface ISquad 
{
	string SquadID { get; }

	/// <summary>
	/// SquadActivePlayersCount and SquadPotentialPlayersCount below are separate counts, each its
	/// own property.
	/// </summary>
	int SquadCount { get; }

	int SquadActivePlayersCount { get; }

	int SquadPotentialPlayersCount { get; }

	bool IsSomebodyInBattle { get; }

	Squad Squad { get; }

	List<SquadSlot> SquadSlots { get; }


	/// <summary>
	/// Takes a player id; IsPLayerInBattle, InSquad and IsLeader all query one player by id.
	/// </summary>
	bool IsPLayerInBattle(string playerId);

	bool InSquad(string playerID);

	bool IsLeader(string playerID);

	/// <summary>
	/// Get Slot of member. May return null.
	/// Slots can be null, if squad was changed
	/// server side, but still was not updated
	/// </summary>
	SquadSlot GetSlot(string playerID); 

	/// <summary>
	/// Initialize and Unsubscribe are a pair, the first taking no arguments like the second.
	/// </summary>
	void Initialize();

	void Unsubscribe ();

	/// <summary>
	/// Each server action returns a Holder for the pending call and reports failure through an
	/// ErrorCallback with status and error details.
	/// </summary>
	Game.Core.Holder Kick(string playerID, Action onKickSuccess, ErrorCallback onKickFailed);

	Game.Core.Holder CancelInvite(string playerID, Action onKickSuccess, ErrorCallback onKickFailed);

	Game.Core.Holder ChangeLeader(string newLeader, Action onChangeSuccess,ErrorCallback onChangeFailed);

	/// <summary>
	/// Starts matching for the given list of game modes; unlike IServerMatchmaker.StartMatchmaking
	/// it takes no game type.
	/// </summary>
	Game.Core.Holder StartMatching(List<GameMode> gameModes, Action onStartSuccess, ErrorCallback onStartFailed);

	Game.Core.Holder LeaveMatchmaking(Action onCancelSuccess,ErrorCallback onCancelFailed); 

	/// <summary>
	/// Both callbacks default to null, so a refresh can be started without any handlers.
	/// </summary>
	Game.Core.Holder Refresh(Action onRefreshSuccess = null, ErrorCallback onSquadGetFailed = null);
	
	/// <summary>
	/// Unlike the other actions, failure here is reported through a plain Action with no error
	/// details.
	/// </summary>
	Game.Core.Holder Leave (Action onLeaveSuccess, Action onLeaveFailed); 
}
