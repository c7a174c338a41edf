/*
 * Immediate-notification mail message with no payload, whose id is generated from its own type
 * name.
 */
namespace Game.Mail
{
	public class ReceivedAppStorePaymentMailMessage : MailMessage
	{
        public ReceivedAppStorePaymentMailMessage() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(ReceivedAppStorePaymentMailMessage).ToString()))
		{
		}
	}
}
