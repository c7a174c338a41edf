/*
 * Immediate-notification mail message with no payload of its own.
 */
namespace Game.Mail.DuelMailMessages {
    public class DuelIdChangedMessage : MailMessage {
        public DuelIdChangedMessage() : base(StorageType.IMMEDIATE_NOTIFICATION) {
        }
    }
}
