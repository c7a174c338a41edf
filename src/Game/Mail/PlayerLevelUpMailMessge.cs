/*
 * Immediate notification with no payload, marking a player level-up, with a type-derived message
 * id.
 */
namespace Game.Mail {
    public class PlayerLevelUpMailMessge : MailMessage {
        public PlayerLevelUpMailMessge()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(PlayerLevelUpMailMessge).ToString())) {
        }
    }
}
