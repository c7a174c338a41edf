/*
 * Starts and stops watching for a dropped Photon connection and raises an event when it detects
 * one.
 */
using System;

public interface IPhotonConnectionDropDetection
{
	event Action OnConnectionDropDetected;

	void StartDropDetection();

	void StopDropDetection();
}
