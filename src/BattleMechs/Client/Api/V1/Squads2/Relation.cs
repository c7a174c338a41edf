/*
 * Relation kinds, numbered 0 to 4 by position, so reordering members changes their values.
 */
namespace BattleMechs.Client.Api.V1.Squads2
{
	public enum Relation
	{
		Friend,
		ClanMember,
		Clanmate,
		Teammate,
		History,
	}
}
