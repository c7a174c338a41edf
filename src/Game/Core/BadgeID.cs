/*
 * Enumerates the badge kinds: lab, quest and clan.
 */
namespace Game.Core
{
	public enum BadgeID
	{
		Lab,
		Quest,
		Clan
	}
}
