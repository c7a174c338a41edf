using System;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	/// <summary>
	/// A load of an asset of the build by its key; an asset the build does not hold loads as null,
	/// as the engine gives it.
	/// </summary>
	public class LoadAssetRequest<TResourceType> : ResourceSystemRequest where TResourceType : class
	{
		public LoadAssetRequest(string assetKey, ReferenceInfo referenceInfo, OnResponse<TResourceType> response,
			OnProgress onProgress, RequestPriority priority, LoadMode loadMode)
			: base(onProgress, priority, loadMode)
		{
			AssetKey = assetKey;
			ReferenceInfo = referenceInfo;
			Response = response;
		}

		public string AssetKey { get; private set; }

		public ReferenceInfo ReferenceInfo { get; private set; }

		public OnResponse<TResourceType> Response { get; private set; }

		public TResourceType Asset { get; private set; }

		/// <summary>Ends the request with an asset already at hand.</summary>
		internal void Complete(TResourceType asset)
		{
			Asset = asset;
			if (Finish(null))
			{
				Response.Call(asset);
			}
		}

		public override void ProcessRequest()
		{
			if (IsCanceled || IsFinished || IsInProgress)
			{
				return;
			}
			Begin();
			TResourceType asset;
			try
			{
				asset = UnityEngine.Resources.Load(AssetKey, typeof(TResourceType)) as TResourceType;
			}
			catch (Exception e)
			{
				if (Finish(e))
				{
					Response.Call<TResourceType>(e);
				}
				return;
			}
			Asset = asset;
			ReportProgress(1f);
			if (Finish(null))
			{
				Response.Call(asset);
			}
		}
	}
}
