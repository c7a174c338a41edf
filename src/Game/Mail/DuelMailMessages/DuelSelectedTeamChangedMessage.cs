/*
 * Immediate-notification mail message with no payload of its own.
 */
namespace Game.Mail.DuelMailMessages {
    public class DuelSelectedTeamChangedMessage : MailMessage {
        public DuelSelectedTeamChangedMessage() : base(StorageType.IMMEDIATE_NOTIFICATION) {
        }
    }
}
