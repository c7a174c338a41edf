/*
 * A premium item in an offer, holding only a long duration.
 */
namespace BattleMechs.Client.Message.Offer.Item
{
    public class OfferItemPremiumMessage
    {
        public long duration;
    }
}
