/*
 * Brings four API record types into one shape so invite and request rows can be drawn by the same
 * code. The constructors taking ClanRequestsOfMembership and InviteToClan fill PlayerTarget, and
 * invites also fill PlayerSender. The constructors taking PlayerRequestToClan and
 * PlayerInviteToClan fill ClanTarget instead. Each one copies the creation date and status, sets
 * Request or Invite, and keeps the source object.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;

public class ClanInviteRequestUnified
{
    public BattleMechs.Client.Api.V1.Players.Player 
        PlayerTarget,
        PlayerSender;
    
    public ClanProfileWrapper ClanTarget;
    public System.DateTime CreatedDate;
    public InviteRequestType Type;
    public ClanMembershipStatus Status;
    /// <summary>
    /// Holds the source record; its runtime type tells which constructor built this entry.
    /// </summary>
    public object targetType;

    public ClanInviteRequestUnified(ClanRequestsOfMembership requestClan)
    {
        PlayerTarget = requestClan.Requester;
        CreatedDate = requestClan.CreatedAt;
        Status = requestClan.Status;
        Type = InviteRequestType.Request;
        targetType = requestClan;
    }
    public ClanInviteRequestUnified(InviteToClan inviteClan)
    {
        PlayerTarget = inviteClan.InvitedPlayer;
        PlayerSender = inviteClan.Inviter;
        CreatedDate = inviteClan.CreatedAt;
        Status = inviteClan.Status;
        Type = InviteRequestType.Invite;
        targetType = inviteClan;
    }
    public ClanInviteRequestUnified(PlayerRequestToClan requestPlayer)
    {
        ClanTarget = new ClanProfileWrapper(requestPlayer.Clan);
        CreatedDate = requestPlayer.CreatedAt;
        Status = requestPlayer.Status;
        Type = InviteRequestType.Request;
        targetType = requestPlayer;
    }
    public ClanInviteRequestUnified(PlayerInviteToClan invitePlayer)
    {
        ClanTarget = new ClanProfileWrapper(invitePlayer.Clan);
        CreatedDate = invitePlayer.CreatedAt;
        Status = invitePlayer.Status;
        Type = InviteRequestType.Invite;
        targetType = invitePlayer;
    }

    /// <summary>
    /// Returns a new list of the entries whose Type matches, in their original order; an empty
    /// input gives an empty list.
    /// </summary>
    public static List<ClanInviteRequestUnified> GetElementsByType(List<ClanInviteRequestUnified> invReqсollection, InviteRequestType type)
    {
        return invReqсollection.FindAll(x => x.Type == type);
    }
}
