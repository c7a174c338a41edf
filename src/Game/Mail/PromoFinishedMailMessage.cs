/*
 * Immediate notification naming the finished promo through PromoCode. Its message id is passed as
 * null instead of being generated.
 */
namespace Game.Mail {
    public class PromoFinishedMailMessage : MailMessage {
        public PromoFinishedMailMessage(PromoCode code)
            : base(StorageType.IMMEDIATE_NOTIFICATION, null) {
            Code = code;
        }

        public enum PromoCode {
            AsianNY = 1,
        }

        public PromoCode Code { get; private set; }
    }
}
