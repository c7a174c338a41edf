/*
 * Immediate notification that carries the PlayerRequestFailInfo of a failed quest request, with
 * its id generated through the generic GenMessageId overload.
 */
using BattleMechs.Client.Message;

namespace Game.Mail {
    public class QuestErrorReceivedMailMessage : MailMessage {
        public QuestErrorReceivedMailMessage(PlayerRequestFailInfo failInfo)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<QuestErrorReceivedMailMessage>()) {
            FailInfo = failInfo;
        }

        public PlayerRequestFailInfo FailInfo { get; private set; }
    }
}
