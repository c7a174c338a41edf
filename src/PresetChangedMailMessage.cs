/*
 * Immediate-notification mail message constructed with a null id.
 */
using Game.Mail;

public class PresetChangedMailMessage : MailMessage
{
	public PresetChangedMailMessage() : base(StorageType.IMMEDIATE_NOTIFICATION, null)
	{
	}
}
