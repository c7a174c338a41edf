/*
 * Base for requests that load an asset kept inside another asset. It only stores the typed
 * callback and leaves processing to derived classes.
 */
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	/// <summary>A load of an asset kept inside another asset.</summary>
	public abstract class LoadSubAssetRequest<TResourceType> : ResourceSystemRequest where TResourceType : class
	{
		/// <summary>
		/// Protected, so only derived request types construct it.
		/// </summary>
		protected LoadSubAssetRequest(OnResponse<TResourceType> response, OnProgress onProgress, RequestPriority priority, LoadMode loadMode)
			: base(onProgress, priority, loadMode)
		{
			Response = response;
		}

		public OnResponse<TResourceType> Response { get; private set; }
	}
}
