/*
 * Immediate-notification mail message constructed with an empty string as its id.
 */
using Game.Mail;

public class PlayerReloadMailMessage : MailMessage
{
	public PlayerReloadMailMessage() : base(StorageType.IMMEDIATE_NOTIFICATION, string.Empty)
	{
	}
}
