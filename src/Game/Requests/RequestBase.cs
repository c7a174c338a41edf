/*
 * Request types built on callback-style calls: a request moves from CREATED to ACTIVE on Start and
 * to CLOSED on success, final failure or Stop, and can run only once. Request<C> repeats the
 * subclass's DoRequest after a failure, waiting for the delay its Repeater gives, until the retry
 * budget is spent, then calls the failure callback with Error holding the last failure. The C
 * parameter lets callbacks receive the concrete request type. Request<T,C> adds a typed response
 * that is stored before success is reported.
 */
using System;
using Game.Core;
using Scripts.Utils;
using UnityEngine;

namespace Game.Requests
{
    public class Error
    {
        public Error(int status, BattleMechs.Client.Message.ResponseError code, BattleMechs.Client.Message.ErrorMessage errMsg)
        {
            Status = status;
            Code = code;
            ErrMsg = errMsg;
        }
        
        public int Status{get; private set;}
        public BattleMechs.Client.Message.ResponseError Code{get; private set;}
        public BattleMechs.Client.Message.ErrorMessage ErrMsg{get; private set;}
    }

    public abstract class Request : IRequest
    {
        public const int INFINITE_TRIES = -1;
        
        public State State{get; protected set;}
        public Error Error{get; protected set;}
        
        public abstract void Start();
        public abstract void Stop();
        
        public abstract bool IsActive();
        public abstract bool IsClosed();
        
        protected Request()
        {
        }

        /// <summary>
        /// Stops the request only if it is active, but clears the caller's variable for any
        /// non-null request, so finished requests are dropped as well.
        /// </summary>
        public static void Stop<T>(ref T req)
            where T : class, IRequest
        {
            if (req != null)
            {
                if (req.IsActive())
                {
                    req.Stop();
                }
                req = null;
            }
        }
    }

    public abstract class Request<C> : Request
        where C : Request<C>
    {
        public delegate void OnSuccess(C sender);
        public delegate void OnFailure(C sender);

        private int _retryCount;
        private Holder _holder;
        private int _try;
        private OnSuccess _onSuccess;
        private OnFailure _onFailure;
        private Repeater _repeater;
        
        protected abstract Holder DoRequest(Action onSuccess, BattleMechs.Client.ErrorCallback onFailure);

        public Request(OnSuccess onSuccess, OnFailure onFailure, int retryCount, float[] timeouts)
        {
            _onSuccess = onSuccess;
            _onFailure = onFailure;

            // Any negative count other than INFINITE_TRIES becomes 1. The count is of retries
            // after the first attempt: 0 means one attempt, 2 means up to three.
            if (retryCount < 0 && (retryCount != INFINITE_TRIES))
            {
                retryCount = 1;
            }

            _retryCount = retryCount;

            _repeater = (timeouts != null) ? new Repeater(timeouts) : new Repeater();
        }

        public sealed override void Start()
        {
            if (State != State.CREATED)
            {
                return;
            }
            
            State = State.ACTIVE;
            DoRequest();
        }

        public sealed override void Stop()
        {
            if (State != State.ACTIVE)
            {
                return;
            }
            
            _holder.SafeRelease();
            State = State.CLOSED;
        }

        public sealed override bool IsActive()
        {
            return State == State.ACTIVE;
        }

        public sealed override bool IsClosed()
        {
            return State == State.CLOSED;
        }

        /// <summary>
        /// A request still active when finalized is stopped, which releases its current holder.
        /// </summary>
        ~Request()
        {
            if (IsActive())
            {
                Stop();
            }
        }

        private void DoRequest()
        {
            _try++;

            // The failure lambda stores Error before the retry decision, so Error reflects the
            // latest failed attempt; a later success does not clear it.
            _holder = DoRequest(() => OnRequestSuccess(),
                (status, code, errMsg) => { Error = new Error(status, code, errMsg); OnRequestFailure(); });
        }

    
        private void OnRequestSuccess()
        {
            _holder.SafeRelease();
            // Callbacks arriving after Stop find the request closed and only release the holder.
            if (IsActive())
            {
                State = State.CLOSED;

                if(_onSuccess != null)
                {
                    _onSuccess(this as C);
                }
            }
        }
    
        private void OnRequestFailure()
        {
            _holder.SafeRelease();
            if (IsActive())
            {
                // Example with retryCount 2: failures on tries 1 and 2 pass 1<3 and 2<3 and
                // schedule retries; a failure on try 3 fails 3<3 and closes the request.
                if ((_retryCount == INFINITE_TRIES) || 
                    (_try < (_retryCount + 1)))
                {
                    ApplicationContext.CoroutineRunner.Start(DeferredRequest(_repeater.NextTimeout()));
                }
                else
                {
                    State = State.CLOSED;
                    
                    if(_onFailure != null)
                    {
                        _onFailure(this as C);
                    }
                }
            }
        }

        private System.Collections.IEnumerator DeferredRequest(float delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            // A Stop during the delay leaves the request closed, so the pending retry does
            // nothing.
            if (IsActive())
            {
                DoRequest();
            }
        }
    }

    public abstract class Request<T, C> : Request<C>
        where C : Request<T,C>
    {
        private T _response;
        public T Response { get { return _response; } }

        public Request(OnSuccess onSuccess, OnFailure onFailure, int retryCount, float[] timeouts)
            : base(onSuccess, onFailure, retryCount, timeouts)
        {
            
        }

        /// <summary>
        /// The typed response is stored before the base success action runs, so Response is already
        /// set when the OnSuccess delegate is called.
        /// </summary>
        protected sealed override Holder DoRequest(Action onSuccess, BattleMechs.Client.ErrorCallback onFailure)
        {
            return DoRequest((response) =>
            {
                _response = response;
                onSuccess();
            }, onFailure);
        }

        protected abstract Holder DoRequest(Action<T>onSuccess, BattleMechs.Client.ErrorCallback onFailure);
    }
}
