using Game.Mail;

namespace Game.Offers
{
    /// <summary>
    /// Sent when the offer manager starts or stops.
    /// </summary>
    public class OfferManagerStateChanged : MailMessage
    {
        public OfferManagerStateChanged(OfferManagerState state)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(OfferManagerStateChanged).ToString()))
        {
            State = state;
        }

        public OfferManagerState State { get; private set; }
    }

    /// <summary>
    /// Sent when offers were marked as read, so badges can be recounted.
    /// </summary>
    public class OffersMarkedAsRead : MailMessage
    {
        public OffersMarkedAsRead()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(OffersMarkedAsRead).ToString()))
        {
        }
    }
}
