/*
 * Mail message sent as an immediate notification when the popup collection changes; its id is
 * generated from the type's name.
 */
using Game.Mail;

namespace Game.Offers
{
    public class PopupCollectionUpdated : MailMessage
    {
        public PopupCollectionUpdated()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof (PopupCollectionUpdated).ToString()))
        {}
    }
}
