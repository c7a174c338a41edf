/*
 * An immediate-notification mail message whose base is also given its own class name, telling
 * listeners whether the back button is allowed.
 */
namespace Game.Mail
{
	public class LockBackButtonMessage : MailMessage
	{
		public readonly bool IsBackAllowed;
		
		public LockBackButtonMessage(bool isBackAllowed) : base(StorageType.IMMEDIATE_NOTIFICATION, "LockBackButtonMessage")
		{
			IsBackAllowed = isBackAllowed;
		}
	}
}
