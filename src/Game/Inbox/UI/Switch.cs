/*
 * Radio-style group over a list of Toggles in which at most one is on, with its index kept in
 * _toggleIndex (-1 for none). The switch listens to each toggle's onStateChanged. When a toggle
 * turns on, the previously selected toggle is turned off, the index moves and onToggleIndexChanged
 * fires with the old index. When the selected toggle turns off, the index becomes -1. The
 * ToggleIndex setter never writes the index itself: it changes toggle states and lets the callback
 * update the index. SetToggles replaces the whole list and resets the index without raising the
 * event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Inbox.UI
{
    public abstract class Switch : MonoBehaviour
    {
        private int _toggleIndex = -1;
        private List<Toggle> _toggles = new List<Toggle>();

        public System.Action<Switch, int> onToggleIndexChanged { get; set; }

        public int ToggleIndex
        {
            get { return _toggleIndex; }
            set
            {
                if (_toggleIndex != value)
                {
                    // Accepts -1 through ToggleCount - 1 and silently ignores anything else; with
                    // 3 toggles, 3 and -2 are ignored.
                    bool toIndexValid = value >= -1 && value < ToggleCount;
                    if (!toIndexValid)
                    {
                        return;
                    }

                    if (value != -1)
                    {
                        _toggles[value].State = true;
                    }
                    else
                    {
                        // Reached only when _toggleIndex is not -1, because the values differ.
                        // Turning the toggle off makes the callback set -1.
                        _toggles[_toggleIndex].State = false;
                    }
                }
            }
        }

        public int ToggleCount { get { return _toggles.Count; } }
        /// <summary>
        /// Returns a copy, so editing it does not change the switch; use SetToggles to change the
        /// list.
        /// </summary>
        public List<Toggle> Toggles { get { return new List<Toggle>(_toggles); } }

        private bool _clickTracking = true;
        public bool ClickTracking
        {
            get { return _clickTracking; }
            set
            {
                if (_clickTracking != value)
                {
                    _clickTracking = value;
                    // Applies the new value to every current toggle; SetToggles applies it to
                    // toggles added later.
                    _toggles.ForEach(toggle => toggle.ClickTracking = _clickTracking);
                }
            }
        }

        protected virtual void OnDestroy()
        {
            // Detaches the handler from every toggle so toggles that outlive the switch do not
            // call back into it.
            SetToggles(new List<Toggle>());
        }

        private void SetToggleIndex(int index)
        {
            int prevToggleIndex = _toggleIndex;
            _toggleIndex = index;

            OnToggleIndexChanged(prevToggleIndex);
        }

        protected void SetToggles(List<Toggle> toggles)
        {
            // Unhooks the old toggles before the list is replaced.
            _toggles.ForEach(t => t.onStateChanged -= OnToggleStateChanged);

            _toggles = new List<Toggle>(toggles);
            _toggles.ForEach(t =>
            {
                // State is reset before subscribing, so turning toggles off here raises no
                // callback; the index is reset directly below.
                t.State = false;
                t.ClickTracking = _clickTracking;
                t.onStateChanged += OnToggleStateChanged;
            });

            _toggleIndex = -1;
        }

        private void OnToggleStateChanged(Toggle toggle)
        {
            if (toggle.State)
            {
                int index = _toggles.FindIndex(
                    delegate(Toggle t)
                    {
                        return t == toggle ? true : false;
                    }
                );

                if (_toggleIndex != index)
                {
                    if (_toggleIndex != -1)
                    {
                        // The handler is detached while the old toggle is turned off, so its off
                        // change does not run the else branch and send an extra -1 notification.
                        _toggles[_toggleIndex].onStateChanged -= OnToggleStateChanged;
                        _toggles[_toggleIndex].State = false;
                        _toggles[_toggleIndex].onStateChanged += OnToggleStateChanged;
                    }

                    SetToggleIndex(index);
                }
            }
            else
            {
                // Any toggle turning off clears the selection.
                SetToggleIndex(-1);
            }
        }

        protected virtual void OnToggleIndexChanged(int prevToggleIndex)
        {
            if (onToggleIndexChanged != null)
            {
                onToggleIndexChanged.Invoke(this, prevToggleIndex);
            }
        }
    }
}
