/*
 * Base for the peer operations that PeerManager runs. It holds success and fail events, a
 * stopwatch started by StartOperation, and a timeout in milliseconds. Responses with return code 0
 * go to OnOperationSuccess and all others to OnOperationFailed; subclasses override these to wait
 * for a specific response or state. ForceFinish raises the fail event with Timeout or ForceFail.
 */
using ExitGames.Client.Photon;
using Scripts.Utils;
using System;
using System.Diagnostics;

namespace Game.Network
{
    public class PeerTask : IPeerTask
    {

        /// <summary>
        /// Milliseconds (30 s); PeerManager compares it with ElapsedTime.
        /// </summary>
        public const long defaultTimeoutTime = 30000;

        const short bannedReturnCode = 30003;
        const short busyReturnCode = 30001;

        public event Action SuccessCallback;
        public event Action<PeerTaskFailReason> FailCallback;

        protected long _timeoutTime;

        protected Stopwatch _stopwatch;

        protected string _logTag;

        public PeerTask(Action successCallback, Action<PeerTaskFailReason> failCallback, long timeoutTime = defaultTimeoutTime)
        {
            _timeoutTime = timeoutTime;
            // Null callbacks are replaced with no-ops, so the events can be raised without null
            // checks.
            SuccessCallback += successCallback ?? (() => {  });
            FailCallback += failCallback ?? (_ => { });
            _stopwatch = new Stopwatch();
            _logTag = "[PhotonOperation] op:" + GetType().Name;
        }

        public virtual void ForceFinish(ForceFinishReason reason)
        {
            // Any reason other than TIMEOUT maps to ForceFail.
            PeerTaskFailReason taskFailReason = reason == ForceFinishReason.TIMEOUT ? PeerTaskFailReason.Timeout : PeerTaskFailReason.ForceFail;
            FailCallback(taskFailReason);
        }

        protected virtual void OnSuccess()
        {
            SuccessCallback();
        }

        protected virtual void OnError(PeerTaskFailReason reason)
        {
            FailCallback(reason);
        }

		#region IOperation
	
        public virtual void StartOperation()
        {
            // Reset before Start, so a restarted task measures from its latest start. Overrides
            // must call this for ElapsedTime and timeouts to work.
            _stopwatch.Reset();
			_stopwatch.Start();
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            switch (operationResponse.ReturnCode)
            {
                case 0:
                    OnOperationSuccess(operationResponse);
                    break;
                default:
                    OnOperationFailed(operationResponse);
                    break;
            }
        }

        protected virtual void OnOperationSuccess(OperationResponse operationResponse)
        {
            OnSuccess();
        }

        protected virtual void OnOperationFailed(OperationResponse operationResponse)
        {
            // Return codes other than the banned and busy ones map to Unknown.
            PeerTaskFailReason reason = PeerTaskFailReason.Unknown;

            if (operationResponse.ReturnCode == bannedReturnCode)
                reason = PeerTaskFailReason.Banned;
            else if (operationResponse.ReturnCode == busyReturnCode)
                reason = PeerTaskFailReason.Busy;

            OnError(reason);
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
        }

        public virtual void OnEvent(EventData photonEvent)
        {
        }

		public virtual long ElapsedTime()
		{
            return _stopwatch.ElapsedMilliseconds;
		}

        public virtual long TimeoutTime()
        {
            return _timeoutTime;
        }

		#endregion
	
        public virtual string LogTag { get { return _logTag; } }

    }
}
