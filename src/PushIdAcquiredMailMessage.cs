/*
 * Mail message built through the parameterless base constructor, passing no storage type or id.
 */
using Game.Mail;

public class PushIdAcquiredMailMessage : MailMessage
{
	public PushIdAcquiredMailMessage()
	{ }
}
