/*
 * Immediate notification carrying the QuestInfo of a finished quest, with its id generated through
 * the generic GenMessageId overload.
 */
using BattleMechs.Client.Message;

namespace Game.Mail {
    public class QuestFinishedMailMessage : MailMessage {
        public QuestFinishedMailMessage(QuestInfo q)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<QuestFinishedMailMessage>()) {
            Quest = q;
        }

        public QuestInfo Quest { get; private set; }
    }
}
