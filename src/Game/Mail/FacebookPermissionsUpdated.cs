/*
 * Payload-free immediate notification whose id comes from GenMessageId applied to
 * FacebookLinkChangedMailMessage's type name.
 */
namespace Game.Mail {
    public class FacebookPermissionsUpdated : MailMessage {
        public FacebookPermissionsUpdated()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FacebookLinkChangedMailMessage).ToString())) {
        }
    }
}
