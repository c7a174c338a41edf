/*
 * Immediate-notification mail message with an id generated from its type name.
 */
namespace Game.Mail
{
	public class MessageAddedToInbox : MailMessage
	{
		public MessageAddedToInbox() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(MessageAddedToInbox).ToString()))
		{
		}
	}
}
