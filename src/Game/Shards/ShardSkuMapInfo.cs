/*
 * Pairs a shard id with its list of SKU strings; the list is stored as given, not copied.
 */
using System.Collections.Generic;

namespace Game.Shards
{
    public class ShardSkuMapInfo
    {
        public ShardSkuMapInfo(string shardId, List<string> skus)
        {
            ShardId = shardId;
            Skus = skus;
        }

        public string ShardId { get; private set; }
        public List<string> Skus { get; private set; }
    }
}
