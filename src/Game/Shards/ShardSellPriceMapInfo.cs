/*
 * Pairs a shard id with the Price it sells for; both are set once in the constructor.
 */
namespace Game.Shards
{
    public class ShardSellPriceMapInfo
    {
        public ShardSellPriceMapInfo(string shardId, Price sellPrice)
        {
            ShardId = shardId;
            SellPrice = sellPrice;
        }

        public string ShardId { get; private set; }

        public Price SellPrice { get; private set; }
    }
}
