using Game.Core;

namespace Game.LOD.BPV
{
	/// <summary>
	/// The match service for blob shadows; the match context builds and begins it with its other services.
	/// </summary>
	public class BlobShadowService : Service
	{
	}
}
