/*
 * Offer item granting shards, which exposes the shard id and count from the item message; it keeps
 * no derived state, so attach and detach are empty.
 */
using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    public class ShardsOfferItem : OfferItem<OfferItemShardsMessage>
    {
        public long Amount
        {
            get { return Data.count; }
        }

        public string ShardId
        {
            get { return Data.shardId; }
        }

        public override OfferItemType ItemType
        {
            get { return OfferItemType.Shards; }
        }

        protected override void AttachData() {}

        protected override void DetachData() {}
    }
}
