/*
 * Client-side snapshot of a server duel team and its slots. The constructor copies the leader,
 * ready flag, win count and the given team number, wraps each server slot in a DuelSlot and sets
 * IsMine once from Player.id. Slots stays null when the server sent none, and the lookups then
 * return null, false or an empty list. DuelSlot turns the server slot's concrete type into a
 * SlotState plus that state's data; profiles arrive later through ApplyProfile, and
 * MembersWithoutProfile lists the ids still lacking one.
 */
using System.Collections.Generic;

using BattleMechs.Client.Api.V1.Duels;

public class DuelTeam
{
	public DuelTeam(BattleMechs.Client.Api.V1.Duels.DuelTeam team, int number)
	{
		LeaderId = team.LeaderId;
		Ready = team.Ready;
		WinCount = team.WinCount;
		Number = number;

		if (team.Slots != null)
		{
			Slots = new List<DuelSlot>();
			for (int i = 0; i < team.Slots.Count; i++)
			{
				Slots.Add(new DuelSlot(team.Slots[i]));
			}
		}
	    
		// IsMine is not recomputed later, so it reflects the slots as built here.
		IsMine = IsMemberOfTeam(Player.id);
	}

	public string LeaderId { get; private set; }

	public bool Ready { get; private set; }

	public int WinCount { get; private set; }

	public List<DuelSlot> Slots { get; private set; }

	public bool IsMine { get; private set; }

	public int Number { get; private set; }

	private const int TeamCapacity = 6;

	public DuelSlot GetPlayerSlot(string playerId)
	{
		if (Slots == null || Slots.Count <= 0)
		{
			return null;
		}

		return Slots.Find(slot => string.Equals(slot.PlayerId, playerId));
	}

	public List<string> MembersWithoutProfile()
	{
		List<string> result = new List<string>();

		if (Slots != null)
		{
			for (int i = 0; i < Slots.Count; i++)
			{
				// Invite slots are checked too, so pending, rejected and expired invitees without
				// a profile are listed as well.
				if (Slots[i].Profile == null)
				{
					result.Add(Slots[i].PlayerId);
				}
			}
		}

		return result;
	}

	public bool IsMemberOfTeam(string playerId)
	{
		if (Slots == null)
		{
			return false;
		}

		for (int i = 0; i < Slots.Count; i++)
		{
			if (string.Equals(Slots[i].PlayerId, playerId))
			{
				return true;
			}
		}

		return false;
	}

	public int ActivePlayersCount
	{
		get
		{
			var activeSlots = Slots.FindAll(slot => slot.State == DuelSlot.SlotState.OnlineMember ||
													slot.State == DuelSlot.SlotState.OfflineMember);
			return activeSlots.Count;
		}
	}

	public int PotentialPlayersCount
	{
		get 
		{
			var potentialSlots = Slots.FindAll(slot => slot.State == DuelSlot.SlotState.PendingInvite);

			// Rejected and expired invites are not counted. Example: 4 members and 2 pending
			// invites give 6, which reaches TeamCapacity, so InvitationAllowed is false; with 1
			// pending invite it is 5 and invites are allowed.
			return ActivePlayersCount + potentialSlots.Count;
		}
	}

	public bool InvitationAllowed
	{
		get { return PotentialPlayersCount < TeamCapacity; }
	}
}


public class DuelSlot
{
	public DuelSlot(BattleMechs.Client.Api.V1.Duels.DuelTeam.Slot slot)
	{
		PlayerId = slot.PlayerId;

		// Types are compared exactly, so only these exact classes match; fields a state does not
		// use keep their defaults, such as InGame false for invites and MillisTillExpiration 0 for
		// members.
		if (slot.GetType() == typeof(BattleMechs.Client.Api.V1.Duels.DuelTeam.PendingInvite))
		{
			State = SlotState.PendingInvite;
			MillisTillExpiration = ((BattleMechs.Client.Api.V1.Duels.DuelTeam.PendingInvite) slot).MillisTillExpiration;
		}
		else if (slot.GetType() == typeof(BattleMechs.Client.Api.V1.Duels.DuelTeam.RejectedInvite))
		{
			State = SlotState.RejectedInvite;
			RejectionReason = ((BattleMechs.Client.Api.V1.Duels.DuelTeam.RejectedInvite) slot).Reason;
		}
		else if (slot.GetType() == typeof(BattleMechs.Client.Api.V1.Duels.DuelTeam.ExpiredInvite))
		{
			State = SlotState.ExpiredInvite;
		}
		else if (slot.GetType() == typeof(BattleMechs.Client.Api.V1.Duels.DuelTeam.OnlineMember))
		{
			State = SlotState.OnlineMember;
			InGame = ((BattleMechs.Client.Api.V1.Duels.DuelTeam.OnlineMember) slot).InGame;
		}
		else
		{
			// Any slot not matched above is treated as an offline member, so it must really be an
			// OfflineMember for the cast to succeed.
			State = SlotState.OfflineMember;
			InGame = ((BattleMechs.Client.Api.V1.Duels.DuelTeam.OfflineMember) slot).InGame;
		}
	}

	public string PlayerId { get; private set; }

	public SlotState State { get; private set; }

	public bool InGame { get; private set; }

	public long MillisTillExpiration { get; private set; }

	public InviteRejectionReason RejectionReason { get; private set; }

	public BattleMechs.Client.Api.V1.Clans.PlayerProfile Profile { get; private set; }

	public void ApplyProfile(BattleMechs.Client.Api.V1.Clans.PlayerProfile playerProfile)
	{
		Profile = playerProfile;
	}

	public enum SlotState
	{
		PendingInvite,
		RejectedInvite,
		ExpiredInvite,
		OfflineMember,
		OnlineMember
	}
}
