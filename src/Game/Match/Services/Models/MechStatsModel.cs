/*
 * Holds a player's mech stats, starting as MechStats.NotModified until updated.
 */
using BattleMechs.Client.Message.Battle.Stats;

namespace Game.Match.Services.Models
{
    public class MechStatsModel
    {
        public MechStats MechStats = MechStats.NotModified;
    }
}
