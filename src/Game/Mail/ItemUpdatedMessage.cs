/*
 * Mail message announcing that an upgradable item changed, sent through the static Send helper.
 */
namespace Game.Mail {
    public class ItemUpdatedMessage : MailMessage {
        /// <summary>
        /// Protected, so outside code creates it through Send; the message id is empty.
        /// </summary>
        protected ItemUpdatedMessage(IUpgradableItem changedItem)
            : base(StorageType.IMMEDIATE_NOTIFICATION, string.Empty) {
            Item = changedItem;
        }

        public IUpgradableItem Item { get; private set; }

        public static void Send(IUpgradableItem item) {
            MailMessenger.AddMessageToInbox(new ItemUpdatedMessage(item));
        }
    }
}
