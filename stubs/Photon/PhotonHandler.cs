// Stand-in for Photon PUN's PhotonHandler (the static parts src/ calls: the fallback thread
// that keeps sending acknowledgements while the app is paused; offline there is nothing to
// acknowledge) and the PUN reconnector's namespace (Photon.Reconnector), which src/ imports
// without calling anything in it.
public class PhotonHandler
{
	private static bool _sendThreadShouldRun;

	/// <summary>One round of the fallback thread; it tells whether the thread should go on.</summary>
	public static bool FallbackSendAckThread()
	{
		return _sendThreadShouldRun;
	}

	public static void StartFallbackSendAckThread()
	{
		_sendThreadShouldRun = true;
	}

	public static void StopFallbackSendAckThread()
	{
		_sendThreadShouldRun = false;
	}
}

namespace Photon.Reconnector
{
	public static class ReconnectorNamespace
	{
	}
}
