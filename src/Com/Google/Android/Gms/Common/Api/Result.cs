/*
 * A result that exposes its Status, and a callback interface that receives results of a
 * Result-derived type.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}

	public interface ResultCallback<R> where R : Result
	{
		void onResult(R result);
	}
}
