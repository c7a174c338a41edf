
/*
 * Immediate notification carrying the promo being activated, with behavior inherited from
 * ProposalMailMessage.
 */
namespace Game.Mail {
    public class ProposalActivateMailMessage : ProposalMailMessage {
        public ProposalActivateMailMessage(PromoController.Promo promo)
            : base(promo) {
        }
    }
}
