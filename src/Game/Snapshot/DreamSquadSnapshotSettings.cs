/*
 * Snapshot settings that carry the DreamSquad to render.
 */
namespace Game.Snapshot
{
	public class DreamSquadSnapshotSettings : SnapshotSettings
	{
		public DreamSquad Squad;
	}
}
