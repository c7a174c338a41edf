/*
 * Chains three peer tasks into one flow: it disconnects the SimplePeer if needed, connects to the
 * master server at address:port, and then joins a new hidden hangar room. Each sub-task's success
 * callback sets currentOperation to the next step and starts it. Peer responses and status changes
 * arriving here are forwarded to whichever step is current. Failures with reason Unknown are
 * retried from the first step after a delay from the Repeater, and any other reason is reported at
 * once.
 */
using ExitGames.Client.Photon;
using Game.Core;
using System;
using System.Collections;
using UnityEngine;

namespace Game.Network
{
	public class JoinHangarRoom : PeerTask
	{
		private SimplePeer _peer;
		private IPeerTask connectMaster;

		private IPeerTask disconnectPhoton;

		private IPeerTask joinRoomOperation;

		private IPeerTask currentOperation;

		private Repeater _retryRepeater = new Repeater();
		private int failCount;
		private int maxFailCount = 5;
		private Coroutine _retryRoutine;

		public JoinHangarRoom(
			SimplePeer peer,
			string masterServerAddress,
			int port,
			Action successCallback,
			Action<PeerTaskFailReason> failCallback)
			: base(successCallback, failCallback, 30 * 1000)
		{
			_peer = peer;
			string appID = string.Empty;
			string gameVersion = NetworkManager.instance.gameVersion;
			// The name is built from "hangar", the platform and a fresh GUID, for example
			// hangar_<platform>_<guid>. The GUID is fixed here in the constructor, so every retry
			// asks for the same room name.
			string desirableRoomName = string.Format(
                "{0}_{1}_{2}",
				"hangar",
				NetworkManager.instance.platform,
				System.Guid.NewGuid());
			string address = string.Format("{0}:{1}", masterServerAddress, port);

			connectMaster = new ConnectMasterServerTaskForSimplePeer(
				peer,
				address,
				appID,
				gameVersion,
				OnConnectMasterSuccess,
				OnFail);
			// The room is created hidden and closed, and its cached events are kept when a player
			// leaves.
			var roomOptions = new RoomOptions();
			roomOptions.cleanupCacheOnLeave = false;
			roomOptions.isVisible = false;
			roomOptions.isOpen = false;
			joinRoomOperation = new JoinRoomOperation(
				peer,
				desirableRoomName,
				-1,
				roomOptions,
				OnJoinRoomSuccess,
				OnFail);
			disconnectPhoton = new DisconnectPhotonTask(
				peer,
				OnDisconnectSuccess,
				OnFail);
		}

		public override void StartOperation()
		{
			base.StartOperation();
			_retryRepeater.Reset();
			StartFromBeginning();
		}

		/// <summary>
		/// Retries come back through this method rather than StartOperation, so neither
		/// _retryRepeater.Reset() nor base.StartOperation runs again.
		/// </summary>
		private void StartFromBeginning()
		{
			if (_peer.PeerState != PeerStateValue.Disconnected)
			{
				currentOperation = disconnectPhoton;
			}
			else
			{
				currentOperation = connectMaster;
			}
			currentOperation.StartOperation();
		}

		private void OnDisconnectSuccess()
		{
			currentOperation = connectMaster;
			currentOperation.StartOperation();
		}

		private void OnConnectMasterSuccess()
		{
			currentOperation = joinRoomOperation;
			currentOperation.StartOperation();
		}

		private void OnJoinRoomSuccess()
		{
			OnSuccess();
		}

		private void OnFail(PeerTaskFailReason reason)
		{
			failCount++;
			// failCount is reset only when an error is reported. With maxFailCount at 5, five
			// Unknown failures each schedule a retry, and the sixth is reported.
			if (failCount > maxFailCount || reason != PeerTaskFailReason.Unknown)
			{
				failCount = 0;
				OnError(reason);
			}
			else
			{
				// Only one retry waits at a time; a further failure during the delay still counts
				// toward failCount but starts no new coroutine.
				if (_retryRoutine == null)
				{
					_retryRoutine = ApplicationContext.CoroutineRunner.Start(RetryCurrentOperation());
				}
			}
		}

		private IEnumerator RetryCurrentOperation()
		{
			yield return new WaitForSeconds(_retryRepeater.NextTimeout());
			// The handle is cleared before restarting so that a failure in the restarted chain can
			// schedule another retry.
			_retryRoutine = null;
			StartFromBeginning();
		}

		public override void OnOperationResponse(OperationResponse operationResponse)
		{
			currentOperation.OnOperationResponse(operationResponse);
		}

		public override void OnStatusChanged(StatusCode statusCode)
		{
			currentOperation.OnStatusChanged(statusCode);
		}

		public override string LogTag
		{
			get
			{
				if (currentOperation != null)
				{
					return string.Format("{0}:{1}", base.LogTag, currentOperation.LogTag);
				}
				return base.LogTag;
			}
		}
	}
}
