/*
 * Immediate-notification mail message with no fields beyond its base.
 */
namespace Game.Mail.DuelMailMessages {
    public class DuelLocalCreatedMessage : MailMessage {
        public DuelLocalCreatedMessage() : base(StorageType.IMMEDIATE_NOTIFICATION) {
        }
    }
}
