/*
 * Base on/off control. Setting State to a different value calls OnStateChanged, which raises
 * onStateChanged. OnClick can only turn the control on, and only while ClickTracking is true;
 * turning it off must come from code.
 */
using UnityEngine;

namespace Game.Inbox.UI
{
    public abstract class Toggle : MonoBehaviour
    {
        private bool _state;
        private bool _clickTracking = true;

        public System.Action<Toggle> onStateChanged { get; set; }

        public bool State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnStateChanged();
                }
            }
        }

        public bool ClickTracking { get { return _clickTracking; } set { _clickTracking = value; } }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void OnClick()
        {
            if (_clickTracking)
            {
                // A click never turns the control off, so a second click on an on toggle does
                // nothing.
                State = true;
            }
        }

        protected virtual void OnStateChanged()
        {
            if (onStateChanged != null)
            {
                onStateChanged.Invoke(this);
            }
        }
    }
}
