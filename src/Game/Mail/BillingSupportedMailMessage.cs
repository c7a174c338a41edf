/*
 * Immediate-notification mail message whose id is generated from its own type name.
 */
namespace Game.Mail
{
	public class BillingSupportedMailMessage : MailMessage
	{
		public BillingSupportedMailMessage() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(BillingSupportedMailMessage).ToString()))
		{
		}
	}
}
