/*
 * Base for offer item wrappers, each reporting its item type.
 */
using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    public abstract class OfferItem<C> : Wrapper<C>, IOfferItem where C : class
    {
        public abstract OfferItemType ItemType { get; }
    }
}
