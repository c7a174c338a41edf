/*
 * Moves its object to a target along an animation curve, waits there, then moves it back. The
 * states run NotStarted, Forward, Idle, Backward and back to NotStarted, with Update driving each
 * one and TryMove returning false once _duration seconds have passed. Going Backward swaps the
 * endpoints and restarts the clock. Finishing that leg calls Reset, which puts the object back at
 * its start position and fires the finish callback once.
 */
using System;
using Scripts.Utils;
using UnityEngine;


namespace UI
{
    public class BaloonTween : MonoBehaviour, ICustomTween
    {
        [SerializeField] private AnimationCurve _curve;
        [SerializeField, Tooltip("Can be overriden during the call!")] private float _idleDuration = 7;
        [SerializeField] private float _duration = 1;

        public BaloonTweenStates State { get; private set; }

        private float _idleTime = 0;
        private Vector3 _startTransformPosition;
        private Vector3 _targetTransformPosition;
        private float _startTime;

        private event Action OnFinished;


        public bool InProgress
        {
            // Relies on the enum order: any state above NotStarted counts as running.
            get { return State > BaloonTweenStates.NotStarted; }
        }

        /// <summary>
        /// Refuses a new run while one is in progress and returns false. Otherwise it moves from
        /// the current position toward target.position as captured now, so later moves of target
        /// are ignored.
        /// </summary>
        public bool StartMovement(Transform target, float idleDuration, Action onFinished)
        {
            if (InProgress)
            {
                // Операция злоупотребления действием недопустима
                return false;
            }

            OnFinished = onFinished;

            State = BaloonTweenStates.Forward;
            // This replaces the serialized _idleDuration for this run and any later ones.
            _idleDuration = idleDuration;
            _startTime = Time.time;
            _startTransformPosition = transform.position;
            _targetTransformPosition = target.position;

            return true;
        }

        /// <summary>
        /// If stopped on the way back, the swapped endpoints are swapped again so that the restore
        /// goes to the original position. The callback is then cleared and fired.
        /// </summary>
        public void Reset()
        {
            if (State == BaloonTweenStates.Backward)
            {
                Revert();
            }

            State = BaloonTweenStates.NotStarted;
            transform.position = _startTransformPosition;
            var onFinished = OnFinished;
            OnFinished = null;
            // The field is cleared before invoking, so a callback that starts a new movement keeps
            // its own callback.
            onFinished.SafeInvoke();
        }

        /// <summary>
        /// Shortens the run: in Forward the idle wait becomes 0, and in Idle the next Update starts
        /// the return; in other states it does nothing.
        /// </summary>
        public void Hide()
        {
            switch (State)
            {
                case BaloonTweenStates.Forward:
                    _idleDuration = 0;
                    break;
                case BaloonTweenStates.Idle:
                    _idleTime = -1;
                    break;
            }
        }

        private void Update()
        {
            switch (State)
            {
                case BaloonTweenStates.Forward:
                    if (!TryMove())
                    {
                        // Idle time is loaded only on arrival, so a Hide during Forward makes the
                        // wait 0.
                        _idleTime = _idleDuration;
                        State = BaloonTweenStates.Idle;
                    }
                    break;
                case BaloonTweenStates.Backward:
                    if (!TryMove())
                    {
                        Reset();
                    }
                    break;
                case BaloonTweenStates.Idle:
                    if (_idleTime > 0)
                    {
                        _idleTime -= Time.deltaTime;
                        break;
                    }

                    // The return leg reuses TryMove with the endpoints swapped and a fresh start
                    // time.
                    Revert();

                    State = BaloonTweenStates.Backward;
                    break;
                default:
                    break;
            }
        }

        private bool TryMove()
        {
            float normalizedTime = GetNormalizedMovementTime();
            if (normalizedTime < 0)
                return false;

            transform.position = new Vector3(Curve(normalizedTime, _startTransformPosition.x, _targetTransformPosition.x),
                Curve(normalizedTime, _startTransformPosition.y, _targetTransformPosition.y),
                Curve(normalizedTime, _startTransformPosition.z, _targetTransformPosition.z));
            
            return true;
        }

        private float GetNormalizedMovementTime()
        {
            float time = Time.time - _startTime;
            // For example, a duration of 1 with 0.25 s elapsed gives 0.25; once the elapsed time
            // reaches the duration it returns -1, which TryMove treats as finished.
            return time < _duration ? time/_duration : -1;
        }

        private void Revert()
        {
            var temp = _targetTransformPosition;
            _targetTransformPosition = _startTransformPosition;
            _startTransformPosition = temp;
            _startTime = Time.time;
        }

        private float Curve(float normalizedTime, float startPos, float endPos)
        {
            // Unclamped interpolation by the curve value: start 0, end 10 and curve 0.5 give 5,
            // and curve values outside 0..1 overshoot.
            return (endPos - startPos)*_curve.Evaluate(normalizedTime) + startPos;
        }
    }
}
