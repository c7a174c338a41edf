/*
 * A mail message, stored as an immediate notification, that carries a replacement SnapshotSettings
 * object.
 */
namespace Game.Snapshot
{
	using Mail;

	public class SnapshotSettingsChanged : MailMessage
	{
		public SnapshotSettings Settings { get; private set; }

		public SnapshotSettingsChanged(SnapshotSettings newSettings) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<SnapshotSettingsChanged>())
		{
			this.Settings = newSettings;
		}
	}
}
