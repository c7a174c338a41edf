using System;

namespace ZENRIVAN.Common.Responses.Extensions
{
	/// <summary>
	/// Calls an object-response callback with the object or an error; a null callback is skipped.
	/// </summary>
	public static class ObjectResponseCalls
	{
		public static void Call<T>(this Action<ObjectResponse<T>> callback, T obj)
		{
			if (callback != null)
				callback(new ObjectResponse<T>(obj));
		}

		public static void Call<T>(this Action<ObjectResponse<T>> callback, Exception error)
		{
			if (callback != null)
				callback(new ObjectResponse<T>(error));
		}
	}
}
