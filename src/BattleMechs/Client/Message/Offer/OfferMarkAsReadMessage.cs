/*
 * Marks offers as read by id with per-offer analytics through the nested OfferData, and popups by
 * id only.
 */
using System.Collections.Generic;

namespace BattleMechs.Client.Message.Offer
{
    public class OfferMarkAsReadMessage
    {
        public List<OfferMarkAsReadMessage.OfferData> offers;
        public List<string> popups;

        public class OfferData
        {
            public string id;
            public OfferAnalytics analytics;
        }
    }
}
