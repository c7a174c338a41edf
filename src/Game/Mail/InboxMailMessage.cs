/*
 * Wraps a server InboxMessage as mail whose storage type follows the inbox type, and reports reads
 * back to the server. Marking as read runs the base handling first and then calls ReadInbox. On
 * success the caller's callback runs before the returned message is applied to the wallet. On
 * failure only the error callback runs.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;

namespace Game.Mail {
    public class InboxMailMessage : MailMessage {
        /// <summary>
        /// Lets subclasses set the storage type and id directly instead of mapping them from an
        /// InboxMessage.
        /// </summary>
        protected InboxMailMessage(StorageType storageType, string id) : base(storageType, id) {}
        public InboxMailMessage(InboxMessage inboxMessage) : base(GetNotificationType(inboxMessage), inboxMessage.id) {}

        public override void OnMarkedAsRead(Action onSuccess, Action onError) {
            base.OnMarkedAsRead(onSuccess, onError);
            RestApiClient.CommonResource.ReadInbox(Id, message => {
                if (onSuccess != null)
                    onSuccess();
                MenuContext.Wallet.Apply(message);
            }, (status, code, msg) => {
                if (onError != null)
                    onError();
            });
        }

        /// <summary>
        /// The listed system types, such as REWARD or WELCOME_BONUS, map to long-term storage. TEXT
        /// and any unrecognised type fall back to immediate notification.
        /// </summary>
        private static StorageType GetNotificationType(InboxMessage inboxMessage) {
            StorageType mailType = StorageType.IMMEDIATE_NOTIFICATION;
            switch (inboxMessage.type) {
                case "EVENT_FINISHED":
                case "PURCHASE_GIFT":
                case "NOTIFICATION":
                case "REWARD":
                case "BIRTH_DAY":
                case "INTERNAL":
                case "RATE_APP":
                case "WELCOME_BONUS":
                    mailType = StorageType.LONGTERM_NOTIFICATION;
                    break;
                case "TEXT":
                    mailType = StorageType.IMMEDIATE_NOTIFICATION;
                    break;
                default:
                    // ignore unknown types
                    mailType = StorageType.IMMEDIATE_NOTIFICATION;
                    break;
            }
            return mailType;
        }
    }
}
