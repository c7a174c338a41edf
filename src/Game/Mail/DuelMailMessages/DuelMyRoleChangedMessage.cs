/*
 * Immediate-notification mail message carrying the new DuelInfo.Role value, set once at
 * construction.
 */
namespace Game.Mail.DuelMailMessages {
    public class DuelMyRoleChangedMessage : MailMessage {
        public DuelInfo.Role NewRole { get; private set; }

        public DuelMyRoleChangedMessage(DuelInfo.Role newRole)
            : base(StorageType.IMMEDIATE_NOTIFICATION) {
            this.NewRole = newRole;
        }
    }
}
