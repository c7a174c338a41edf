using ZENRIVAN.Common.Responses;

namespace ZENRIVAN.ResourceSystem.Infrastructure
{
	/// <summary>Called when a request ends, with its outcome.</summary>
	public delegate void OnResponse(SimpleResponse response);

	/// <summary>Called when a request ends, with the loaded object or the error.</summary>
	public delegate void OnResponse<T>(ObjectResponse<T> response);
}
