/*
 * Exposes a currency offer item's type and amount, read straight from its message data; it reports
 * OfferItemType.Currency.
 */
using BattleMechs.Client.Message.Offer.Item;

namespace Game.Offers
{
    /// <summary>
    /// Currency item: an amount of one currency ("GOLD", "SILVER", ...).
    /// </summary>
    public class CurrencyOfferItem : OfferItem<OfferItemCurrencyMessage>
    {
        public string Type
        {
            get { return Data.type; }
        }

        public long Amount
        {
            get { return Data.amount; }
        }

        public override OfferItemType ItemType
        {
            get { return OfferItemType.Currency; }
        }

        /// <summary>
        /// Both hooks are empty because the properties read Data on every call and keep no copy.
        /// </summary>
        protected override void AttachData() {}

        protected override void DetachData() {}
    }
}
