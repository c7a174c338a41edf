/*
 * Turns an offer item message into a typed item wrapper by checking its payload fields in a fixed
 * order: currency, equipment, mech, premium, then shards.
 */
using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    internal static class OfferItemFactory
    {
        public static IOfferItem CreateOfferItem(OfferItemMessage message)
        {
            // The first non-null payload wins, so a message carrying several is wrapped by the
            // earliest in this order.
            if (message.currency != null)
            {
                return CreateWrapper<CurrencyOfferItem, OfferItemCurrencyMessage>(message.currency);
            }
            if (message.equip != null)
            {
                return CreateWrapper<EquipOfferItem, OfferItemEquipMessage>(message.equip);
            }
            if (message.mech != null)
            {
                return CreateWrapper<MechOfferItem, OfferItemMechMessage>(message.mech);
            }
            if (message.premium != null)
            {
                return CreateWrapper<PremiumOfferItem, OfferItemPremiumMessage>(message.premium);
            }
            if (message.shards != null)
            {
                return CreateWrapper<ShardsOfferItem, OfferItemShardsMessage>(message.shards);
            }
            // A message with none of these payloads gives null.
            return null;
        }

        private static W CreateWrapper<W, D>(D data) where W : OfferItem<D>, new() where D : class
        {
            var instance = new W();
            instance.Data = data;
            return instance;
        }
    }
}
