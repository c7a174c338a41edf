/*
 * Owns a Photon peer. It calls the peer's Service on a fixed interval from the update queue, runs
 * queued PeerTasks one at a time, and provides a ping with a timeout. Init must supply the peer
 * before updates do anything. Begin registers for updates; End unregisters, drops the queue and
 * disconnects. Each task gets the peer's responses, status changes and events until its success or
 * fail callback fires; it is then unsubscribed, and the next queued task starts. A coroutine
 * checks the running task's timeout once per second. Ping results are picked up on the service
 * tick, not in the response handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using ExitGames.Client.Photon;
using Game.Core;
using Game.Core.Types;
using Game.Common;
using Scripts.Utils;
using Debug = UnityEngine.Debug;

namespace Game.Network
{

    public class PeerManager : Service, IPhotonPeerListener, IUpdatable
    {

        /// <summary>
        /// Milliseconds between Service calls; 0 calls Service on every update.
        /// </summary>
        public int updateInterval = 500;

        private IUpdatable _next;
        public IUpdatable next
        {
            get{ return _next; }
            set{ _next = value; }
        }
        private IUpdatable _prev;
        public IUpdatable prev
        {
            get{ return _prev; } 
            set{ _prev = value; }
        }

        public IPeerTask CurrentOperation { get; private set;}

        /// <summary>
        /// Milliseconds a ping may wait for its response before it reports a timeout.
        /// </summary>
        public const long PING_TIMEOUT = 5000;

        private QueueWithRemoving<IPeerTask> operationQueue = new QueueWithRemoving<IPeerTask>();

        protected string _logTag;
		
		Coroutine _timeoutCoroutine;
		
		const float _timeoutCheckFrequency = 1.0f;
        protected long ServiceNextTime { get; private set; }

        /// <summary>
        /// Milliseconds, on the same clock as ServiceNextTime.
        /// </summary>
        protected long RealtimeSinceStartup { get { return (long)(Time.realtimeSinceStartup * 1000); } }

        #region Ping

		/// <summary>
		/// Callbacks of everyone waiting on the pending ping. All callers that asked while one ping
		/// was in flight share its result.
		/// </summary>
		Action<int> _pingOnSuccess;
		Action<int> _pingOnTimeout;
		/// <summary>
		/// Non-null while a ping is pending. The ping response stops it, and the next service tick
		/// reads it.
		/// </summary>
		Stopwatch _pingTimer;
		
		#endregion
		
		public override void Dispose()
        {
            Disconnect();
            base.Dispose();
        }

        public void Init(PhotonPeer peer)
        {
            this.Peer = peer;
        }

		public virtual void Disconnect()
        {
            // Tasks are force-failed before the peer is told to disconnect.
            ForceStop();

			if (Peer.PeerState != PeerStateValue.Disconnected && Peer.PeerState != PeerStateValue.Disconnecting)
			{
				Peer.Disconnect();
			}
		}

        public override void Begin()
        {
            _logTag = $"[{GetType().Name}]"; 
            ServiceNextTime = RealtimeSinceStartup;
            UpdateQueue.AddToUpdateQueue(this);
        }

        public override void End()
        {
            UpdateQueue.RemoveFromUpdateQueue(this);
            FinishCurrentOperation();
            operationQueue = null;
            Disconnect();
        }

        public void DoUpdate()
        {
            if (Peer == null)
                return;

            long now = RealtimeSinceStartup;

            if (now >= ServiceNextTime)
            {
                ServiceNextTime = now;
                if (updateInterval != 0)
                    ServiceNextTime = ServiceNextTime - now % updateInterval + updateInterval;
                
                Peer.Service();
                TrackPingOp();
                
                OnTime();
            }
        }

        protected virtual void OnTime() {}

        #region Operation managing

        public void ForceStop()
        {
            // The queue is replaced before the current task is failed, so OnOperationFinished, run
            // by the fail callback, finds nothing to start next.
            operationQueue = new QueueWithRemoving<IPeerTask>();

            if (CurrentOperation != null)
                CurrentOperation.ForceFinish(ForceFinishReason.FORCE_FAIL);
        }

        public bool Contains(IPeerTask operation)
        {
            if (operation == null)
                return false;

            return operationQueue.Contains(operation) || CurrentOperation == operation;
        }

        public void RemoveOperation(IPeerTask operation)
        {
            if (operation == null || !Contains(operation))
                return;

            // Removing the running task only detaches it and starts the next one; the task itself
            // gets no callback.
            if (operationQueue.Contains(operation))
                operationQueue.Remove(operation);
            else if (CurrentOperation == operation)
                OnOperationFinished();
        }
        /// <summary>
        /// Starts the task at once when nothing is running; otherwise it waits in the queue until
        /// the running task finishes.
        /// </summary>
        public void AddOperation(IPeerTask operation)
        {
            if (CurrentOperation == null)
                StartOperation(operation);
            else
                operationQueue.Enqueue(operation);
        }

        /// <summary>
        /// Failure and success lead to the same place: the next queued task starts either way.
        /// </summary>
        void OnOperationFailed(PeerTaskFailReason reason)
        {
			OnOperationFinished();
		}

        void OnOperationFinished()
        {

            FinishCurrentOperation();

            // The queue is null after End, and then nothing more starts.
            if (operationQueue != null && operationQueue.Count > 0)
                StartOperation(operationQueue.Dequeue());
        }

        void StartOperation(IPeerTask operation)
        {

            if (operation == null)
                return;

            // Subscribed before StartOperation, so a task that finishes inside its own
            // StartOperation still moves the queue on.
            operation.FailCallback += OnOperationFailed;
            operation.SuccessCallback += OnOperationFinished;

            CurrentOperation = operation;

            if (_timeoutCoroutine != null)
                ApplicationContext.CoroutineRunner.Stop(_timeoutCoroutine);
            CurrentOperation.StartOperation();
            _timeoutCoroutine = ApplicationContext.CoroutineRunner.Start(ProcessTimeouts());

        }

        void FinishCurrentOperation()
        {
            if (CurrentOperation == null)
                return;

            // Unsubscribing means later callbacks from this task, such as a forced fail after a
            // timeout, no longer reach the manager.
            CurrentOperation.FailCallback -= OnOperationFailed;
            CurrentOperation.SuccessCallback -= OnOperationFinished;

            CurrentOperation = null;

            if (_timeoutCoroutine != null)
            {
                ApplicationContext.CoroutineRunner.Stop(_timeoutCoroutine);
                _timeoutCoroutine = null;
            }
        }
        
		IEnumerator ProcessTimeouts()
		{
			while (CurrentOperation != null)
			{
                // Both values are in milliseconds. The check runs every _timeoutCheckFrequency
                // seconds, so a timeout can fire up to about a second late.
                if (CurrentOperation.ElapsedTime() >= CurrentOperation.TimeoutTime())
                {
                    IPeerTask operation = CurrentOperation;

                    // The manager detaches and moves on first, then fails the task with Timeout,
                    // so the fail callback reaches only the task's own subscribers.
                    OnOperationFinished();
                    operation.ForceFinish(ForceFinishReason.TIMEOUT);
                }

                yield return new WaitForSeconds(_timeoutCheckFrequency);
            }
        }

        #endregion

        #region IPhotonPeerListener

        public void DebugReturn(DebugLevel level, string message)
        {
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            // Only stops the timer. TrackPingOp delivers the result on the next service tick, and
            // the response still goes on to the current task.
            if (operationResponse.OperationCode == (byte)ExitGamesOperationCodes.Ping)
			{
				if (_pingTimer != null)
					_pingTimer.Stop();
			}
			
			if (CurrentOperation != null)
                CurrentOperation.OnOperationResponse(operationResponse);
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            if (CurrentOperation != null)
                CurrentOperation.OnStatusChanged(statusCode);
        }

        public virtual void OnEvent(EventData photonEvent)
        {
            if (CurrentOperation != null)
                CurrentOperation.OnEvent(photonEvent);
        }

        #endregion

        #region Ping

        /// <summary>
        /// Each caller's callbacks are routed through its own holder's SafeDeliver. Null callbacks
        /// are not subscribed.
        /// </summary>
        void SubscribeToEvents(Holder holder, Action<int> onSuccess, Action<int> onTimeout)
		{
            Action<int> wrappedOnSuccess = (time) => holder.SafeDeliver(() => onSuccess(time));
            Action<int> wrappedOnTimeout = (time) => holder.SafeDeliver(() => onTimeout(time));

            if (onSuccess != null)
                _pingOnSuccess += wrappedOnSuccess;
			if (onTimeout != null)
                _pingOnTimeout += wrappedOnTimeout;
        }
		
        public Holder Ping(Action<int> onSuccess, Action<int> onTimeout, Action onSendFailure)
        {
            if (Peer == null)
                return null;

            var holder = new SimpleHolder();

            // A new ping operation is sent only when none is pending; otherwise the caller joins
            // the pending one. onSendFailure runs only when a send was tried and refused.
            if (!(_pingTimer != null || Peer.OpCustom((byte)ExitGamesOperationCodes.Ping, null, true)))
            {
                onSendFailure?.Invoke();
                return null;
            }
            else
            {
                if (_pingTimer == null)
                {
                    _pingTimer = new Stopwatch(); 
                    _pingTimer.Start();
                }

                SubscribeToEvents(holder, onSuccess, onTimeout);
            }

            return holder;
        }

        private void TrackPingOp()
        {
            if (_pingTimer == null)
                return;

            // Elapsed time is checked before IsRunning, so a timer stopped by a response after
            // 5000 ms still counts as a timeout.
            if (_pingTimer.ElapsedMilliseconds > PING_TIMEOUT)
                OnPingOpFinished(false);
            else if (!_pingTimer.IsRunning)
                OnPingOpFinished(true);
        }

        private void OnPingOpFinished(bool success)
        {
            // For a success this is the stopped timer's value; for a timeout it is the running
            // time when the timeout was detected.
            int time = (int)_pingTimer.ElapsedMilliseconds;
            Action<int> onSuccess = _pingOnSuccess;
            Action<int> onTimeout = _pingOnTimeout;
            // The fields are cleared before the callbacks run, so a callback can start a new ping
            // without its subscription being wiped.
            _pingOnSuccess = null;
            _pingOnTimeout = null;
            _pingTimer = null;

            if (success)
            {
                if (onSuccess != null)
                    onSuccess(time);
            }
            else if (onTimeout != null)
                onTimeout(time);
        }
		
		/// <summary>
		/// Drops the pending ping's callbacks without calling them.
		/// </summary>
		protected void StopPingOp()
		{
			_pingOnSuccess = null;
			_pingOnTimeout = null;
			_pingTimer = null;
		}
		
		#endregion

        public PhotonPeer Peer { get; private set;}
    }
}
