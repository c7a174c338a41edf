/*
 * Mail message stored as an immediate notification, with an id generated from its type name.
 */
using Game.Mail;

namespace Game.Offers
{
    public class OfferCollectionUpdated : MailMessage
    {
        public OfferCollectionUpdated() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(OfferCollectionUpdated).ToString()))
        {
        }
    }
}
