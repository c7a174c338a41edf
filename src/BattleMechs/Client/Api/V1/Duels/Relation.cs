/*
 * Kinds of relation sent with invites; Any is 0 and LastBattleMember is 4.
 */
namespace BattleMechs.Client.Api.V1.Duels
{
	public enum Relation
	{
		Any,
		Friend,
		ClanMember,
		History,
		LastBattleMember,
	}
}
