/*
 * Flags for tooltip game modes on bits 1 to 5. No member uses bit 0, so the value 1 names no mode.
 */
namespace Game.UI.MatchMaking.Tooltip
{
    [System.Flags]
    public enum TooltipGameMode
    {
        TooltipDomination        = 1 << 1,
        TooltipBeaconRush        = 1 << 2,
        TooltipTeamDeathmatch    = 1 << 3,
        TooltipKingOfTheHill     = 1 << 4,
        TooltipFreeForAll        = 1 << 5,
    }
}
