/*
 * Offer item granting premium time, which exposes the message's duration; it keeps no extra state,
 * so attaching and detaching message data do nothing.
 */
using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    public class PremiumOfferItem : OfferItem<OfferItemPremiumMessage>
    {
        public long Duration
        {
            get { return Data.duration; }
        }

        public override OfferItemType ItemType
        {
            get { return OfferItemType.Premium; }
        }

        protected override void AttachData() {}

        protected override void DetachData() {}
    }
}
