/*
 * An immediate-notification mail message saying the auto-spawn countdown for a slot has finished.
 */
namespace Game.Mail
{
	public class AutoSpawnCountdownFinished : MailMessage
	{
		public AutoSpawnCountdownFinished(int slot) : base(StorageType.IMMEDIATE_NOTIFICATION)
		{
			Slot = slot;
		}

		public int Slot { get; private set; }
	}
}
