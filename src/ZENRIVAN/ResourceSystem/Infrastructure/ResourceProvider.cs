namespace ZENRIVAN.ResourceSystem.Infrastructure
{
	/// <summary>A kind of resource the resource system loads; bound to one resource system, which runs its requests.</summary>
	public abstract class ResourceProvider
	{
		public ResourceSystem ResourceSystem { get; internal set; }

		/// <summary>Queues the request in the bound resource system, or starts it at once when unbound.</summary>
		protected TRequest Enqueue<TRequest>(TRequest request) where TRequest : ResourceSystemRequest
		{
			if (ResourceSystem != null)
			{
				ResourceSystem.Enqueue(request);
			}
			else
			{
				request.ProcessRequest();
			}
			return request;
		}
	}
}
