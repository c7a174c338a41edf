// Stand-in for Photon PUN's PhotonHandler (the object that services the battle peer every
// frame while the message queue runs, and the static parts src/ calls: the fallback thread that
// keeps sending acknowledgements while the app is paused; here there is nothing to acknowledge)
// and the PUN reconnector's namespace (Photon.Reconnector), which src/ imports without calling
// anything in it.
public class PhotonHandler : UnityEngine.MonoBehaviour
{
	private static PhotonHandler _instance;

	/// <summary>Makes the handler's object (kept across scenes) once the battle peer connects.</summary>
	internal static void Run()
	{
		if (_instance != null)
			return;
		var go = new UnityEngine.GameObject("PhotonMono");
		DontDestroyOnLoad(go);
		_instance = go.AddComponent<PhotonHandler>();
	}

	private void Update()
	{
		if (PhotonNetwork.isMessageQueueRunning)
			PhotonNetwork.networkingPeer.Service();
	}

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
