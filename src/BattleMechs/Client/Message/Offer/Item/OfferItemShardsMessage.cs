/*
 * A shards item in an offer: shard id and a long count.
 */
namespace BattleMechs.Client.Message.Offer.Item
{
    public class OfferItemShardsMessage
    {
        public long count;
        public string shardId;
    }
}
