/*
 * Accumulates incoming values into a level capped at a maximum and returns how full that level is
 * as a 0 to 1 scale, raising an event with each input. Each accumulation puts the component in the
 * per-frame update ring. DoUpdate then drains the level at a fixed rate per second and takes the
 * component back out of the ring once the level reaches zero. As a result it only costs update
 * time while something is accumulated.
 */
using Game.Common;
using UnityEngine;

namespace Game.Damage
{

    [AddComponentMenu("Game/Damage/DOT Controller")]
    public class DOTController : MonoBehaviour, IDOTController, IUpdatable
    {

        float _accumulatedValue;
        /// <summary>
        /// Cached reciprocal of the maximum, computed once in Awake. Later changes to the
        /// serialized maximum are not reflected in it, and a zero maximum is not guarded.
        /// </summary>
        float _invMaxAccumulatedValue;

        #region MonoBehaviour

        [SerializeField]
        float _decreaseRate = 0.5f;
        [SerializeField]
        float _maxAccumulatedValue = 10f;

        protected virtual void Awake()
        {
            _invMaxAccumulatedValue = 1f / _maxAccumulatedValue;
        }

        /// <summary>
        /// Taking the component out of the ring keeps the queue from calling a destroyed object,
        /// and dropping the event releases its subscribers.
        /// </summary>
        protected virtual void OnDestroy()
        {
            UpdateQueue.RemoveFromUpdateQueue(this);
            DOTValueAccumulatedEvent = null;
        }

        #endregion

        #region IDOTController

        /// <summary>
        /// Алиас _maxAccumulatedValue
        /// </summary>
        public float maxAccumulatedValue
        {
            get
            {
                return _maxAccumulatedValue;
            }
        }

        /// <summary>
        /// Алиас _accumulatedValue
        /// </summary>
        public float accumulatedValue
        {
            get
            {
                return _accumulatedValue;
            }
        }

        /// <summary>
        /// Аккумулировать входящее значение
        /// </summary>
        /// <param name="value"></param>
        /// <param name="point">The world point.</param>
        public float AccumulateValue(float value, ref Vector3 point)
        {

            // This has no effect when the component is already queued, so calling it on every hit
            // is harmless.
            UpdateQueue.AddToUpdateQueue(this);

            float scale;

            // Example: with max 10 and level 4, a value of 3 gives 7 and scale 0.7, while a value
            // of 8 caps the level at 10 with scale 1. The event receives the raw value, not the
            // capped amount.
            if ((_accumulatedValue += value) >= _maxAccumulatedValue)
            {
                _accumulatedValue = _maxAccumulatedValue;
                scale = 1f;
            }else
            {
                scale = _accumulatedValue * _invMaxAccumulatedValue;
            }

            if (DOTValueAccumulatedEvent != null)
            {
                DOTValueAccumulatedEvent(value, scale, ref point);
            }

            return scale;

        }

        /// <summary>
        /// Аккумулировать входящее значение
        /// </summary>
        /// <param name="value"></param>
        /// <param name="point">The world point.</param>
        /// <param name="accumulatedValue">The accumulated value after accumulate operation.</param>
        public float AccumulateValue(float value, ref Vector3 point, out float accumulatedValue)
        {

            // Same as the other overload, but it also reports the level after capping through
            // accumulatedValue.
            UpdateQueue.AddToUpdateQueue(this);

            float scale, maxValue = _maxAccumulatedValue;

            if ((accumulatedValue = _accumulatedValue += value) >= maxValue)
            {
                accumulatedValue = _accumulatedValue = _maxAccumulatedValue;
                scale = 1f;
            }else
            {
                accumulatedValue = _accumulatedValue;
                scale = _accumulatedValue * _invMaxAccumulatedValue;
            }

            if (DOTValueAccumulatedEvent != null)
            {
                DOTValueAccumulatedEvent(value, scale, ref point);
            }

            return scale;

        }

        public event OnDOTValueAccumulated DOTValueAccumulatedEvent;

        #endregion

        #region IUpdatable

        IUpdatable IUpdatable.next
        {
            get;
            set;
        }

        IUpdatable IUpdatable.prev
        {
            get;
            set;
        }

        public void DoUpdate()
        {

            // The level drops by rate times frame time. Example: with rate 0.5 per second and a
            // 0.02 s frame, it drops by 0.01. Removing the component from inside its own DoUpdate
            // is handled by the queue's current redirection.
            if ((_accumulatedValue -= _decreaseRate * Time.deltaTime) <= 0f) // decrease
            {
                _accumulatedValue = 0f;
                UpdateQueue.RemoveFromUpdateQueue(this);
            }

        }

        #endregion

    }

}
