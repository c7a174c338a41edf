/// <summary>
/// What one row of the clan lists shows, and so which of its data is set.
/// </summary>
public enum ClanListElementType
{
    Title,
    ClanList,
    ClanSingleForClan,
    ClanSingleForPlayer,
    ClanMemberList,
    PlayerList,
    PlayerSingle,
    FriendList,
    Invite,
    Request,
    LastRowTooltip
}
