/*
 * Defines an empty immediate-notification mail message that SquadManager posts each time its squad
 * instance is replaced.
 */
namespace Game.Mail {
    public class SquadInstanceChangedMessage : MailMessage {
        public SquadInstanceChangedMessage()
            : base((StorageType.IMMEDIATE_NOTIFICATION), GenMessageId(typeof(SquadInstanceChangedMessage).ToString())) { }
    }
}
