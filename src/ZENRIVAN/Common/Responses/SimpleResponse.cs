using System;

namespace ZENRIVAN.Common.Responses
{
	/// <summary>
	/// The outcome of an asynchronous operation: success, or the exception that stopped it.
	/// </summary>
	public class SimpleResponse
	{
		public SimpleResponse()
		{
		}

		public SimpleResponse(Exception error)
		{
			Error = error;
		}

		public Exception Error { get; private set; }

		public bool HasErrors
		{
			get { return Error != null; }
		}

		public bool Success
		{
			get { return Error == null; }
		}
	}

	/// <summary>
	/// The outcome of an asynchronous operation that yields an object on success.
	/// </summary>
	public class ObjectResponse<T> : SimpleResponse
	{
		public ObjectResponse(T obj)
		{
			Object = obj;
		}

		public ObjectResponse(Exception error) : base(error)
		{
		}

		public T Object { get; private set; }
	}
}
