/*
 * Button control that becomes Active on pointer down and returns to Enabled after release, either
 * after _disengageDelay through UpdateQueue or, in toggle mode, on the next press. It also hooks
 * the PointerDown and PointerUp entries of a parent EventTrigger, so presses caught there can
 * press an already Active button. _pointerId holds the one tracked pointer, with int.MaxValue
 * meaning none.
 */
using Game.Common;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
	[Obsolete]
	public class EngagingButton : StatefullUIControl, IUpdatable, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
	{
		[SerializeField]
		private float _disengageDelay;

		[SerializeField]
		private bool _shouldDeactivateImmediate;

		[SerializeField]
		private bool _shouldToggleButton;

		private float _disengageTime;

		protected bool _pressed;

		private int _pointerId;

		private EventTrigger.Entry _onPointerDownEngagedEntry;

		private EventTrigger.Entry _onPointerUpEngagedEntry;

		/// <summary>
		/// Link slots required by IUpdatable; this class never reads them.
		/// </summary>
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

		protected override void OnEnable()
		{
			_pointerId = int.MaxValue;
			EventTrigger eventTrigger = GetComponentInParent<EventTrigger>();
			if (eventTrigger != null)
			{
				// The last entry of each type wins; missing entries are created and added to the
				// trigger.
				System.Collections.Generic.List<EventTrigger.Entry> triggers = eventTrigger.triggers;
				for (int i = 0; i < triggers.Count; i++)
				{
					EventTrigger.Entry entry = triggers[i];
					if (entry != null)
					{
						if (entry.eventID == EventTriggerType.PointerDown)
						{
							_onPointerDownEngagedEntry = entry;
						}
						else if (entry.eventID == EventTriggerType.PointerUp)
						{
							_onPointerUpEngagedEntry = entry;
						}
					}
				}
				if (_onPointerDownEngagedEntry == null)
				{
					_onPointerDownEngagedEntry = new EventTrigger.Entry();
					_onPointerDownEngagedEntry.eventID = EventTriggerType.PointerDown;
					triggers.Add(_onPointerDownEngagedEntry);
				}
				_onPointerDownEngagedEntry.callback.AddListener(OnPointerDownEngaged);
				if (_onPointerUpEngagedEntry == null)
				{
					_onPointerUpEngagedEntry = new EventTrigger.Entry();
					_onPointerUpEngagedEntry.eventID = EventTriggerType.PointerUp;
					triggers.Add(_onPointerUpEngagedEntry);
				}
				_onPointerUpEngagedEntry.callback.AddListener(OnPointerUpEngaged);
			}
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			// Reports a held press as released before the listeners are removed and the pending
			// disengage is dropped.
			if (_pressed)
			{
				OnPressStateChanged(false);
			}
			if (_onPointerDownEngagedEntry != null)
			{
				_onPointerDownEngagedEntry.callback.RemoveListener(OnPointerDownEngaged);
				_onPointerDownEngagedEntry = null;
			}
			if (_onPointerUpEngagedEntry != null)
			{
				_onPointerUpEngagedEntry.callback.RemoveListener(OnPointerUpEngaged);
				_onPointerUpEngagedEntry = null;
			}
			UpdateQueue.RemoveFromUpdateQueue(this);
			base.OnDisable();
		}

		private void EngageButton()
		{
			state = UIControlState.Active;
		}

		protected void DisengageButton()
		{
			// A disabled component falls back to Disabled instead of Enabled.
			state = (base.enabled ? UIControlState.Enabled : UIControlState.Disabled);
			if (_pressed)
			{
				OnPressStateChanged(false);
			}
		}

		protected virtual void OnPressStateChanged(bool pressed)
		{
			_pressed = pressed;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (_pointerId == int.MaxValue)
			{
				// Cancels a disengage still pending from an earlier release.
				UpdateQueue.RemoveFromUpdateQueue(this);
				// In toggle mode a press on an Active button disengages it and tracks no pointer.
				if (state != UIControlState.Active)
				{
					state = UIControlState.Enabled;
					EngageButton();
				}
				else if (this._shouldToggleButton)
				{
					DisengageButton();
					return;
				}
				_pointerId = eventData.pointerId;
				if (!_pressed)
				{
					OnPressStateChanged(true);
				}
			}
		}

		public virtual void OnPointerDownEngaged(BaseEventData eventData)
		{
			// Only for an already Active button with no tracked pointer, so a press on the parent
			// trigger keeps it engaged.
			if (!(_pointerId != int.MaxValue) && state == UIControlState.Active)
			{
				UpdateQueue.RemoveFromUpdateQueue(this);
				_pointerId = (eventData as PointerEventData).pointerId;
				if (!_pressed)
				{
					OnPressStateChanged(true);
				}
			}
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (_pointerId == eventData.pointerId)
			{
				_pointerId = int.MaxValue;
				// With _shouldDeactivateImmediate the press ends on release even though the Active
				// state lingers.
				if (_pressed && _shouldDeactivateImmediate)
				{
					OnPressStateChanged(false);
				}
				if (!_shouldToggleButton)
				{
					// Toggle buttons skip this and stay Active until the next press. Example:
					// delay 0.5 and release at time 10 disengage on the first DoUpdate at time
					// 10.5 or later.
					_disengageTime = Time.time + _disengageDelay;
					UpdateQueue.AddToUpdateQueue(this);
				}
			}
		}

		private void OnPointerUpEngaged(BaseEventData eventData)
		{
			OnPointerUp(eventData as PointerEventData);
		}

		public void DoUpdate()
		{
			if (_disengageTime <= Time.time)
			{
				DisengageButton();
				UpdateQueue.RemoveFromUpdateQueue(this);
			}
		}
	}
}
