/*
 * Settings type for 3D mech view snapshots that adds no fields.
 */
namespace Game.Snapshot
{
	public class MechView3DSnapshotSettings : SnapshotSettings
	{
	}
}
