
/*
 * Base for promo mail: an immediate notification that holds a promo. The id is generated from
 * ProposalMailMessage's type name even when a subclass is constructed.
 */
namespace Game.Mail {
    public class ProposalMailMessage : MailMessage {
        public ProposalMailMessage(PromoController.Promo promo)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(ProposalMailMessage).ToString())) {
                Promo = promo;
        }

        public PromoController.Promo Promo { get; private set; }
    }
}
