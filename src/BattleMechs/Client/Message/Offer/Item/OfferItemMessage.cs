/*
 * One offer item with one field per kind (currency, equip, mech, premium, shards); nothing here
 * limits how many are set at once.
 */
namespace BattleMechs.Client.Message.Offer.Item
{
    public class OfferItemMessage
    {
        public OfferItemCurrencyMessage currency;
        public OfferItemEquipMessage equip;
        public OfferItemMechMessage mech;
        public OfferItemPremiumMessage premium;
        public OfferItemShardsMessage shards;
    }
}
