/*
 * Payload-free immediate notification with an id that GenMessageId builds from this type's name.
 */
namespace Game.Mail {
    public class FacebookInvitableFriendsUpdated : MailMessage {
        public FacebookInvitableFriendsUpdated() : base(StorageType.IMMEDIATE_NOTIFICATION,
                GenMessageId(typeof(FacebookInvitableFriendsUpdated).ToString())) {
        }
    }
}
