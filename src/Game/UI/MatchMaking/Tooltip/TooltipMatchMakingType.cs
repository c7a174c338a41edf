/*
 * Flags for tooltip matchmaking types: SOLOQ, SQUAD and DUEL on bits 0 to 2.
 */
namespace Game.UI.MatchMaking.Tooltip
{
    [System.Flags]
    public enum TooltipMatchMakingType
    {
        SOLOQ = 1 << 0,
        SQUAD = 1 << 1,
        DUEL  = 1 << 2
    }
}
