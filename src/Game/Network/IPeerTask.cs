/*
 * Photon peer operation task: it is started, fed operation responses, status changes and events,
 * and reports success or a fail reason. It also reports elapsed and timeout times and can be
 * force-finished.
 */
using System;
using ExitGames.Client.Photon;

namespace Game.Network
{
	public interface IPeerTask
	{
		string LogTag { get; }
		event Action SuccessCallback;
		event Action<PeerTaskFailReason> FailCallback;
		void ForceFinish(ForceFinishReason reason);
		void StartOperation();
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
		void OnEvent(EventData photonEvent);
		long ElapsedTime();
		long TimeoutTime();
	}
}
