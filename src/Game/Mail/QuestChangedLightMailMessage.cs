/*
 * Immediate notification with no payload, with its id generated through the generic GenMessageId
 * overload.
 */
namespace Game.Mail {
    public class QuestChangedLightMailMessage : MailMessage {
        public QuestChangedLightMailMessage()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<QuestChangedLightMailMessage>()) {
        }
    }
}
