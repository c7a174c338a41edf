/*
 * Mail message using immediate-notification storage, with an id generated from its type name.
 */
using Game.Mail;

namespace GameUI
{
	public class LaboratoryUpdatedMailMessage : MailMessage
	{
		public LaboratoryUpdatedMailMessage() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(LaboratoryUpdatedMailMessage).ToString())) { }
	}
}
