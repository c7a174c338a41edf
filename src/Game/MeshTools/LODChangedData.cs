/*
 * Payload for a LOD change: previous and next LOD, plus visibility.
 */
namespace Game.MeshTools
{
	public struct LODChangedData
	{
		public int lodPrev;
		public int lodNext;
		public bool visible;
	}
}
