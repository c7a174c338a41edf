using System.Collections;

namespace ZENRIVAN.Common.Unity
{
	/// <summary>
	/// Runs coroutines for code that is not a behaviour; a start asked from another thread waits
	/// for the main thread.
	/// </summary>
	public class CoroutineManager : SingletonBehavior<CoroutineManager>
	{
		public void StartCoroutineInMainThread(IEnumerator routine)
		{
			if (UnityThreadHelper.IsMainThread)
				StartCoroutine(routine);
			else
				UnityThreadHelper.Dispatcher.Dispatch(() => StartCoroutine(routine));
		}
	}
}
