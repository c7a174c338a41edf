/*
 * Payload-free immediate notification whose id GenMessageId builds from this type's name.
 */
namespace Game.Mail {
    public class FacebookLoggedIn : MailMessage {
        public FacebookLoggedIn() : base(StorageType.IMMEDIATE_NOTIFICATION,
                GenMessageId(typeof(FacebookLoggedIn).ToString())) {
        }
    }
}
