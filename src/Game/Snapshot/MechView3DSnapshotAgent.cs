/*
 * Snapshot agent for 3D mech views whose settings step does nothing.
 */
using Game.Mail;

namespace Game.Snapshot
{
	public class MechView3DSnapshotAgent : SnapshotAgent<MechView3DSnapshotSettings>
	{
		protected override void ApplySettings(MechView3DSnapshotSettings settings)
		{
			return;
		}
	}
}
