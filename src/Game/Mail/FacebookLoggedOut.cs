/*
 * Payload-free immediate notification with an id that GenMessageId builds from this type's name.
 */
namespace Game.Mail {
    public class FacebookLoggedOut : MailMessage {
        public FacebookLoggedOut() : base(StorageType.IMMEDIATE_NOTIFICATION,
                GenMessageId(typeof(FacebookLoggedOut).ToString())) {
        }
    }
}
