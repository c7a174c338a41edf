/*
 * Joins a known room on a given game server with a NetworkingPeer. It runs a disconnect if the
 * peer is not disconnected, then a game server connect, then a room join that does not go through
 * a master server. Responses and status changes are routed to currentOperation, and Unknown
 * failures are retried after a Repeater delay up to maxFailCount times. Unlike the hangar flow,
 * each retry restarts through StartOperation.
 */
using ExitGames.Client.Photon;
using Game.Core;
using System;
using System.Collections;
using UnityEngine;

namespace Game.Network
{
	public class JoinRoomOnGameServerOperation : PeerTask
	{
		private NetworkingPeer _peer;

		private IPeerTask connectGame;

		private IPeerTask disconnectPhoton;
		private JoinRoomWithoutMasterOperation joinRoomOperation;

		private IPeerTask currentOperation;

		private Repeater _retryRepeater = new Repeater();
		private int failCount;
		private int maxFailCount = 5;
		private Coroutine _retryRoutine;

		public JoinRoomOnGameServerOperation(
			NetworkingPeer peer,
			string gameServerAddress,
			string roomId,
			int actorId,
			bool clearCacheOnDisconnect,
			Action successCallback,
			Action<PeerTaskFailReason> failCallback)
			: base(successCallback, failCallback, 30 * 1000)
		{
			_peer = peer;

			connectGame = new ConnectGameServerOperation(
				peer,
				gameServerAddress,
				OnConnectGameSuccess,
				OnFail);

			joinRoomOperation = new JoinRoomWithoutMasterOperation(
				peer,
				roomId,
				actorId,
				clearCacheOnDisconnect,
				OnJoinRoomSuccess,
				OnFail);

			disconnectPhoton = new DisconnectPhotonTask(
				peer,
				OnDisconnectSuccess,
				OnFail);
		}

		public override long ElapsedTime()
		{
			// The result is the base stopwatch in milliseconds, covering the whole chain rather
			// than the current step.
			return _stopwatch.ElapsedMilliseconds;
		}

		public override long TimeoutTime()
		{
			// The timeout is the sum of the three step timeouts; for example, if each step
			// returned 30000, this would give 90000.
			return connectGame.TimeoutTime() + joinRoomOperation.TimeoutTime() + disconnectPhoton.TimeoutTime();
		}

		public override void StartOperation()
		{
			base.StartOperation();
			_retryRepeater.Reset();

			if (_peer.State != PeerState.Disconnected)
			{
				currentOperation = disconnectPhoton;
			}
			else
			{
				currentOperation = connectGame;
			}
			currentOperation.StartOperation();
		}

		private void OnDisconnectSuccess()
		{
			currentOperation = connectGame;
			currentOperation.StartOperation();
		}

		private void OnConnectGameSuccess()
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
			// A reason other than Unknown is reported at once, and an Unknown failure is reported
			// only once failCount goes past maxFailCount.
			if (failCount > maxFailCount || reason != PeerTaskFailReason.Unknown)
			{
				failCount = 0;
				OnError(reason);
			}
			else
			{
				if (_retryRoutine == null)
				{
					_retryRoutine = ApplicationContext.CoroutineRunner.Start(RetryFromTheBegining());
				}
			}
		}

		private IEnumerator RetryFromTheBegining()
		{
			yield return new WaitForSeconds(_retryRepeater.NextTimeout());
			_retryRoutine = null;
			// Restarting through StartOperation calls _retryRepeater.Reset() and
			// base.StartOperation again before it chooses the first step.
			StartOperation();
		}

		public override void OnOperationResponse(OperationResponse operationResponse)
		{
			currentOperation.OnOperationResponse(operationResponse);
		}

		public override void OnStatusChanged(StatusCode statusCode)
		{
			currentOperation.OnStatusChanged(statusCode);
		}

		/// <summary>
		/// These overrides do nothing, so responses never complete or fail this task directly; only
		/// the step callbacks do.
		/// </summary>
		protected override void OnOperationSuccess(OperationResponse operationResponse)
		{}

		protected override void OnOperationFailed(OperationResponse operationResponse)
		{}

		public override string ToString()
		{
			if (currentOperation != null)
			{
				// The active step's text is appended so that logs show which stage of the chain is
				// running.
				return string.Format("{0}:{1}", base.ToString(), currentOperation.ToString());
			}
			return base.ToString();
		}
	}
}
