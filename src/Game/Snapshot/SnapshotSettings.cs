/*
 * Width and height, in pixels, of the texture a snapshot agent renders.
 */
namespace Game.Snapshot
{
	using UnityEngine;

	public class SnapshotSettings
	{
		public int w;

		public int h;
	}
}
