/*
 * Immediate-notification mail message that wraps a DronController.Dron, with its message id
 * generated from this class's type name.
 */
using UpsightSDK.Ads;

namespace Game.Mail
{
    public class DronMailMessage : MailMessage
    {
        public DronMailMessage(DronController.Dron dronMessage) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(DronMailMessage).ToString()))
        {
            dron = dronMessage;
        }

        public DronController.Dron dron { get; private set; }
    }
}
