/*
 * Offers and popups sent together, the popups typed from the Popup namespace.
 */
using BattleMechs.Client.Message.Popup;

namespace BattleMechs.Client.Message.Offer
{
    public class OfferListMessage
    {
        public Collection<OfferMessage> offers;
        public Collection<PopupMessage> popups;
    }
}
