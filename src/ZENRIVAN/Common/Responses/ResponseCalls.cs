/*
 * Offers Call extensions that wrap a success, an error or a result in the matching SimpleResponse
 * or ObjectResponse and pass it to the callback, so callers need no null check.
 */
using System;
using ZENRIVAN.ResourceSystem.Infrastructure;

namespace ZENRIVAN.Common.Responses
{
	/// <summary>
	/// Calls a response callback with a success, an object or an error; a null callback is skipped.
	/// </summary>
	public static class ResponseCalls
	{
		/// <summary>
		/// As an extension, Call can be invoked on a null delegate; the check inside then ends it
		/// quietly.
		/// </summary>
		public static void Call(this Action<SimpleResponse> callback)
		{
			if (callback != null)
				callback(new SimpleResponse());
		}

		public static void Call(this Action<SimpleResponse> callback, Exception error)
		{
			if (callback != null)
				callback(new SimpleResponse(error));
		}

		public static void Call(this OnResponse callback)
		{
			if (callback != null)
				callback(new SimpleResponse());
		}

		public static void Call(this OnResponse callback, Exception error)
		{
			if (callback != null)
				callback(new SimpleResponse(error));
		}

		public static void Call<T>(this OnResponse<T> callback, T obj)
		{
			if (callback != null)
				callback(new ObjectResponse<T>(obj));
		}

		public static void Call<T>(this OnResponse<T> callback, Exception error)
		{
			if (callback != null)
				callback(new ObjectResponse<T>(error));
		}
	}
}
