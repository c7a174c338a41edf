/*
 * Groups the buff and stats models kept for one player session; both are created eagerly.
 */
namespace Game.Match.Services.Models
{
    public class PlayerGameInfoModel
    {
        public BuffsCollectionModel BuffsCollectionModel = new BuffsCollectionModel();
        public MechStatsModel MechStatsModel = new MechStatsModel();
    }
}
