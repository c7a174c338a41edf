/*
 * Analytics context for an offer: source, popup id, feed position and discount.
 */
namespace BattleMechs.Client.Message.Offer
{
    public class OfferAnalytics
    {
        public int discount;
        public int feedPosition;
        public string popupId;
        public string source;
    }
}
