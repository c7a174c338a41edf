/*
 * Immediate notification with no payload, built with a null message id.
 */
namespace Game.Mail {
    public class PlayerGarageMessageUpdated : MailMessage {
        public PlayerGarageMessageUpdated() : base(StorageType.IMMEDIATE_NOTIFICATION, null) {
        }
    }
}
