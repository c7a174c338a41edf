/*
 * Mail message carrying one read-only flag, IsShowing, set at construction.
 */
using Game.Mail;


namespace Game.Mail {
	public class AdsShowStatusMailMessage : MailMessage
	{
		public bool IsShowing { get; private set; }

		public AdsShowStatusMailMessage(bool isShowing)
		{
			IsShowing = isShowing;
		}
	}
}
