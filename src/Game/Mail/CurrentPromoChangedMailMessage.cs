
/*
 * Immediate-notification mail carrying a promo, with everything inherited from
 * ProposalMailMessage.
 */
namespace Game.Mail {
    public class CurrentPromoChangedMailMessage : ProposalMailMessage {
        public CurrentPromoChangedMailMessage(PromoController.Promo promo)
            : base(promo) {
        }
    }
}
