/*
 * Clan roles in declaration order; None is 0, so an unset role reads as None.
 */
namespace BattleMechs.Client.Api.V1.Clans
{
	public enum ClanRole
	{
		None,
		Unknown,
		Member,
		Officer,
		Admin,
		Owner,
	}
}
