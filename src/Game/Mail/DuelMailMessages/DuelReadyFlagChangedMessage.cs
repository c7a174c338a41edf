/*
 * Immediate-notification mail message carrying one new ready flag value, set once at construction.
 */
namespace Game.Mail.DuelMailMessages {
    public class DuelReadyFlagChangedMessage : MailMessage {
        public bool NewReadyFlag { get; private set; }

        public DuelReadyFlagChangedMessage(bool newReadyFlag)
            : base(StorageType.IMMEDIATE_NOTIFICATION) {
            this.NewReadyFlag = newReadyFlag;
        }
    }
}
