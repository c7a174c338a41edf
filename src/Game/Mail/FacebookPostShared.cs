/*
 * Immediate notification carrying the shared PostInfo.PostType, with an id that GenMessageId
 * builds from this type's name.
 */
using System;

namespace Game.Mail {
    public class FacebookPostShared : MailMessage {
        public PostInfo.PostType Type { get; private set; }

        public FacebookPostShared(PostInfo.PostType type) : base(StorageType.IMMEDIATE_NOTIFICATION,
                GenMessageId(typeof(FacebookPostShared).ToString())) {
            this.Type = type;
        }
    }
}
