/*
 * Immediate-notification mail message that carries no data of its own.
 */
namespace Game.Mail.DuelMailMessages {
    public class DuelInstanceChangedMessage : MailMessage {
        public DuelInstanceChangedMessage() : base(StorageType.IMMEDIATE_NOTIFICATION) {
        }
    }
}
