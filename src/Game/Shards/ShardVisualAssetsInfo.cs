/*
 * Holds, for one shard id, the icon key and locale key used to show it; all three are fixed at
 * construction.
 */
namespace Game.Shards
{
    public class ShardVisualAssetsInfo
    {
        public ShardVisualAssetsInfo(string shardId, string iconKey, string localeKey)
        {
            ShardId = shardId;
            IconKey = iconKey;
            LocaleKey = localeKey;
        }

        public string ShardId { get; private set; }
        public string IconKey { get; private set; }
        public string LocaleKey { get; private set; }
    }
}
