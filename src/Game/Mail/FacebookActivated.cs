/*
 * Payload-free immediate notification whose id GenMessageId builds from this type's name.
 */
namespace Game.Mail {
    public class FacebookActivated : MailMessage {
        public FacebookActivated() : base(StorageType.IMMEDIATE_NOTIFICATION,
                GenMessageId(typeof(FacebookActivated).ToString())) {
        }
    }
}
