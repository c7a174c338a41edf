/*
 * Holds a UI control state and raises an event with the new state, the old state and the sender on
 * each change. Enabling the component moves Disabled to Enabled, and disabling it forces Disabled.
 */
using System;
using UnityEngine;

namespace Game.UI
{
	public class StatefullUIControl : MonoBehaviour, IStatefulUIControl
	{
		private UIControlState _state;
		public UIControlState state
		{
			get
			{
				return _state;
			}
			set
			{
				// While the state is Enabled, any assignment notifies even if the value is the
				// same. In the other states, only an actual change notifies.
				if (value != _state || _state == UIControlState.Enabled)
				{
					UIControlState state = _state;
					_state = value;
					OnUIControlStateChanged(state);
				}
			}
		}
		public event Action<UIControlState, UIControlState, IStatefulUIControl> UIControlStateChangedEvent;

		protected virtual void OnUIControlStateChanged(UIControlState oldState)
		{
			if (this.UIControlStateChangedEvent != null)
			{
				this.UIControlStateChangedEvent(_state, oldState, this);
			}
		}

		protected virtual void OnEnable()
		{
			if (_state == UIControlState.Disabled)
			{
				state = UIControlState.Enabled;
			}
		}

		protected virtual void OnDisable()
		{
			state = UIControlState.Disabled;
		}

		protected virtual void OnDestroy()
		{
			this.UIControlStateChangedEvent = null;
		}
	}
}
