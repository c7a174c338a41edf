/*
 * Carries one external load through its provider. ProcessRequest marks the request begun and hands
 * it to the provider. The provider then reports through Progress and ends the request with
 * Complete or Fail. The response callback runs only when Finish returns true for that ending call.
 */
using System;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider
{
	/// <summary>A load of an external resource (a file made into an object by its type's creator).</summary>
	public class LoadExternalRequest<TResourceType> : ResourceSystemRequest
	{
		private readonly ExternalResourceProvider _provider;

		public LoadExternalRequest(ExternalResourceProvider provider, LoadableContent content, OnResponse<TResourceType> response,
			OnProgress onProgress, RequestPriority priority, LoadMode loadMode)
			: base(onProgress, priority, loadMode)
		{
			_provider = provider;
			Content = content;
			Response = response;
		}

		public LoadableContent Content { get; private set; }

		public OnResponse<TResourceType> Response { get; private set; }

		public TResourceType Resource { get; private set; }

		public override void ProcessRequest()
		{
			if (IsCanceled || IsFinished || IsInProgress)
			{
				return;
			}
			Begin();
			_provider.Process(this);
		}

		internal void Progress(float progress)
		{
			ReportProgress(progress);
		}

		internal void Complete(TResourceType resource)
		{
			Resource = resource;
			// Resource is stored even when Finish returns false, but the response is then skipped,
			// so only one ending call ever reaches the callback through this path.
			if (Finish(null))
			{
				Response.Call(resource);
			}
		}

		internal void Fail(Exception error)
		{
			if (Finish(error))
			{
				Response.Call<TResourceType>(error);
			}
		}
	}
}
