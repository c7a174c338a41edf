/*
 * Wraps a server squad slot with its player profile and leader flag, turning the slot's exact
 * runtime type into a SlotType value.
 */
using System;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Squads2;

public class SquadSlot
{
    public SquadSlot(Squad.Slot squadSlot, PlayerProfile playerProfile, bool isLeader)
    {
        // The checks compare exact types. Any slot not matched earlier is cast to OfflineMember,
        // which throws InvalidCastException for any other type.
        if (squadSlot.GetType() == typeof(Squad.PendingInvite))
        {
            Type = SlotType.PendingInvite;
        }
        else if (squadSlot.GetType() == typeof(Squad.RejectedInvite))
        {
            Type = SlotType.RejectedInvite;
            InviteRejectionReason = ((Squad.RejectedInvite)squadSlot).Reason;
        }
        else if (squadSlot.GetType() == typeof(Squad.ExpiredInvite))
        {
            Type = SlotType.ExpiredInvite;
        }
        else if (squadSlot.GetType() == typeof(Squad.OnlineMember))
        {
            Type = SlotType.OnlineMember;
            // InGame is set only for members; invite slots leave it false.
            InGame = ((Squad.OnlineMember)squadSlot).InGame;
        }
        else
        {
            Type = SlotType.OfflineMember;
            InGame = ((Squad.OfflineMember)squadSlot).InGame;
        }

        IsLeader = isLeader;
        PlayerProfile = playerProfile;
    }

    public enum SlotType
    {
        PendingInvite,
        RejectedInvite,
        ExpiredInvite,
        OfflineMember,
        OnlineMember
    }

    public bool InGame { get; private set; }
    public bool IsLeader { get; private set; }
    public SlotType Type { get; private set; }
    public PlayerProfile PlayerProfile { get; private set; }

    /// <summary>
    /// Filled only for rejected invites; unlike the other properties, it has a public setter.
    /// </summary>
    public InviteRejectionReason InviteRejectionReason { get; set; }
}
