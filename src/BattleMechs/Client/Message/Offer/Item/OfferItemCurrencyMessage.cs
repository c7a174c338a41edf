/*
 * A currency item in an offer: a type string and a long amount.
 */
namespace BattleMechs.Client.Message.Offer.Item
{
    public class OfferItemCurrencyMessage
    {
        public long amount;
        public string type;
    }
}
