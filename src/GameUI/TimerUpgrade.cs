/*
 * Drives a text label that counts seconds down, or up, from a value given to Show, timed by real
 * time through DoUpdate calls from UpdateQueue. Show stores the start value and callback, then
 * calls SetTime, which computes the new value, redraws the label and picks how much elapsed time
 * must build up before the next redraw. DoUpdate adds the real time since its previous call and
 * calls SetTime once that amount passes the step, then raises OnTimerUpdated. A countdown that
 * reaches zero runs the stop callback and clears the label.
 */
using System;
using Game.Common;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class TimerUpgrade : MonoBehaviour, IUpdatable
    {
        public Action OnTimerUpdated;

        private Action _onStop;
        private float _lastUpdateTime;
        private float _currentSecond;
        private float _deltaSecond;
        private float _second;
        private bool _timer;
        private string _tag = "{0}";
        private Text _label;
        private bool _formatedTime;
        private TimerBehaviour _timerBehaviour;

        /// <summary>
        /// Durations of zero or less are ignored: there is no subscription, and the label and any
        /// running timer stay as they were. The accumulator and reference time are reset so that
        /// time spent hidden is not counted.
        /// </summary>
        public void Show(float second, Action onStop, string formatString, TimerBehaviour timerBehaviour, bool formatedTime)
        {
            if (second <= 0)
            {
                return;
            }

            SubscribeUpdate();
            _onStop = onStop;
            _second = second;
            _timerBehaviour = timerBehaviour;
            _formatedTime = formatedTime;
            _tag = string.IsNullOrEmpty(formatString) ? "{0}" : formatString;
            _currentSecond = 0f;
            _lastUpdateTime = Time.realtimeSinceStartup;
            SetTime();
        }

        private void SubscribeUpdate()
        {
            if (!UpdateQueue.IsUpdating(this))
            {
                UpdateQueue.AddToUpdateQueue(this);
            }
        }

        private void OnDestroy()
        {
            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        public void Hide()
        {
            Reset();
        }

        public void Reset()
        {
            Label.text = String.Empty;
            _timer = false;
        }

        /// <summary>
        /// Clearing _onStop means the callback cannot fire if a later SetTime reaches zero.
        /// </summary>
        public void SetTextAndStopCountdown(string value)
        {
            _timer = false;
            _onStop = null;
            Label.text = value;
        }
    
        /// <summary>
        /// Each call folds the accumulated elapsed time into _second and zeroes the accumulator.
        /// Example: a 100 s countdown with step 1 ticks after just over 1 s, say 1.02, giving
        /// 98.98, which unformatted mode shows as 99.
        /// </summary>
        private void SetTime()
        {
            _second = CalcNewTime();
            _currentSecond = 0f;
            if (_second <= 0)
            {
                if (_onStop != null)
                {
                    _onStop();
                }
                Hide();
            }
            else
            {
                // The unformatted text rounds to the nearest whole second by adding 0.5 before
                // truncating, so 12.6 shows as 13.
                string timerText = _formatedTime ? UIUtils.GetStringForSeconds(_second) : ((int)(_second + 0.5f)).ToString();
                Label.text = string.Format(_tag, timerText);

                // The redraw step grows with the remaining value: hourly beyond a day, per minute
                // beyond an hour, per second beyond 30 s, and every 0.3 s below that.
                if (_second > 86400f)
                {
                    _deltaSecond = 3600f;
                }
                else if (_second > 3600f)
                {
                    _deltaSecond = 60f;
                }
                else if (_second > 30f)
                {
                    _deltaSecond = 1f;
                }
                else
                {
                    _deltaSecond = 0.3f;
                }
                _timer = true;
            }
        }

        /// <summary>
        /// Clockwise only grows, so it never reaches the stop branch. Any other TimerBehaviour
        /// value yields 0, which SetTime treats as finished at once.
        /// </summary>
        private float CalcNewTime()
        {
            switch (_timerBehaviour)
            {
                case TimerBehaviour.Countdown:
                    return _second - _currentSecond;
                case TimerBehaviour.Clockwise:
                    return _second + _currentSecond;
            }

            return 0;
        }

        private Text Label
        {
            get
            {
                return _label ?? (_label = gameObject.GetComponent<Text>());
            }
        }

        public float Seconds { get { return _second; } }

        public IUpdatable next { get; set; }
        public IUpdatable prev { get; set; }
        /// <summary>
        /// realtimeSinceStartup keeps the timer at wall-clock pace even when Time.timeScale
        /// changes. _lastUpdateTime advances only while running, which is why Show resets it.
        /// </summary>
        public void DoUpdate()
        {
            if (_timer)
            {
                _currentSecond += (Time.realtimeSinceStartup - _lastUpdateTime);
                if (_currentSecond > _deltaSecond)
                {
                    SetTime();
                    Scripts.Utils.Extensions.SafeInvoke(OnTimerUpdated);
                }
                _lastUpdateTime = Time.realtimeSinceStartup;
            }
        }
    }
}
