/*
 * Shows the countdown of DecrementingCounterView as a clock, rebuilding the string only when the
 * whole-second count changes.
 */
using System;
using UnityEngine;

namespace Game.UI
{
    public class CountdownTimerView : DecrementingCounterView
    {
        [SerializeField]
        private string _format = "{1:00}:{2:00}";

        private string _string;

        private int _count = -1;

        protected override string Stringify(int count)
        {
            if (count != _count)
            {
                TimeSpan timeSpan = TimeSpan.FromSeconds(count);
                // Format arguments: {0} hours, {1} minutes, {2} seconds, {3} milliseconds; 125
                // gives "02:05".
                _string = string.Format(_format, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
                _count = count;
            }

            return _string;
        }
    }
}
