/*
 * Immediate notification carrying a linked flag and a referral type string, with an id that
 * GenMessageId builds from this type's name.
 */
namespace Game.Mail {
    public class FacebookLinkChangedMailMessage : MailMessage {
        public bool IsLinked { get; private set; }
        public string ReferralType { get; private set; }

        public FacebookLinkChangedMailMessage(bool isLinked, string referralType)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FacebookLinkChangedMailMessage).ToString())) {
            this.IsLinked = isLinked;
            this.ReferralType = referralType;
        }
    }
}
