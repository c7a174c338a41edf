
/*
 * Immediate notification carrying the promo being deactivated, with behavior inherited from
 * ProposalMailMessage.
 */
namespace Game.Mail {
    public class ProposalDeactivateMailMessage : ProposalMailMessage {
        public ProposalDeactivateMailMessage(PromoController.Promo promo)
            : base(promo) {
        }
    }
}
