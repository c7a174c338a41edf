namespace BattleMechs.Client.Api.V1.Players
{
	public enum ClanListElementType
	{
		Title,
		ClanList,
		ClanMemberList,
		PlayerList,
		FriendList,
		ClanSingleForClan,
		ClanSingleForPlayer,
		PlayerSingle,
		Invite,
		Request,
		LastRowTooltip,
	}
}
