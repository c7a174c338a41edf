/*
 * Flags for extra tooltip requirements; the only member is SquadsAvailable on bit 0.
 */
namespace Game.UI.MatchMaking.Tooltip
{
    [System.Flags]
    public enum TooltipCustomRequirements
    {
        SquadsAvailable = 1 << 0,
    }
}
