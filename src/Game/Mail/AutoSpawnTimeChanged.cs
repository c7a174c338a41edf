/*
 * An immediate-notification mail message that carries a slot index and the new long auto-spawn
 * value for that slot.
 */
namespace Game.Mail
{
	public class AutoSpawnTimeChanged : MailMessage
	{
		public AutoSpawnTimeChanged(int slot, long autospawnAt) : base(StorageType.IMMEDIATE_NOTIFICATION)
		{
			Slot = slot;
			AutospawnAt = autospawnAt;
		}

		public int Slot { get; private set; }
		public long AutospawnAt { get; private set; }
	}
}
