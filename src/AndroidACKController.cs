/*
 * On pause, runs the fallback ack step and stops its thread if that returns true; on resume,
 * restarts it only then.
 */
using UnityEngine;

public class AndroidACKController : MonoBehaviour {

	private bool ackIsPaused;

	void OnApplicationPause(bool paused) {
		if (paused) {
			ackIsPaused = PhotonHandler.FallbackSendAckThread();
			if (ackIsPaused) {
				PhotonHandler.StopFallbackSendAckThread();
			}
		}
		else {
			if (ackIsPaused) {
				PhotonHandler.StartFallbackSendAckThread();
			}
		}
	}
}
