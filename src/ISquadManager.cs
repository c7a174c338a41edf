/*
 * Squad management: owns the current ISquad, creates, joins, invites and rejects, leaves and
 * rejoins, and raises events on squad, kick, id, matching and leadership changes.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Squads2;
using System;

public interface ISquadManager 
{
	event Action OnSquadUpdated;
	
	event Action OnReceiveKick;
	
	/// <summary>
	/// Handlers receive a bool with the change.
	/// </summary>
	event Action<bool> OnSquadIdChanged;

	event Action OnSquadLeaderEndMatching;

	event Action OnSquadLeaderStartMatching;

	event Action<bool> OnPlayerLeadershipStatusChanged;
	
	ISquad Squad { get; }
	
	Game.Core.Holder Create(Action onSuccess, ErrorCallback onCreateFailed);

	Game.Core.Holder Join(string squadId, Action onJoinSuccess,ErrorCallback onJoinFailed);
	
	/// <summary>
	/// Takes a player id and a Relation; onInviteFailed defaults to null.
	/// </summary>
	Game.Core.Holder Invite(string playerID, Relation relation, Action onSuccess, ErrorCallback onInviteFailed = null);

	/// <summary>
	/// reason defaults to null, so a rejection can be sent without one.
	/// </summary>
	Game.Core.Holder RejectInvite(string squadID, Action onSuccess, ErrorCallback onCancelInviteFailed, InviteRejectionReason reason = null);
	
	/// <summary>
	/// Both callbacks default to null, and failure gets a plain Action without error details.
	/// </summary>
	Game.Core.Holder Leave(Action onSuccess = null, Action onCancelInviteFailed = null);

	Game.Core.Holder RejoinAfterBattle(Action onRejoinSuccess, ErrorCallback onRejoinFailed);
	
	/// <summary>
	/// The outcome is a single RejoinResult callback rather than separate success and failure
	/// handlers.
	/// </summary>
	Game.Core.Holder RejoinAfterReboot(Action<RejoinResult> onRejoinFinished);

	void LeaveRemoteLastSquad ();

	/// <summary>
	/// Sets squad membership state on the given squad member, using a PhotonPlayer.
	/// </summary>
	void SetSquadMembershipState(Game.Team.ISquadMember squadMember, PhotonPlayer player);

	/// <summary>
	/// A string with the reason the squad was disbanded.
	/// </summary>
	string ReasonOfDisband { get; }
}
