/*
 * Turns UI drag events into a smoothed drag delta that is raised through DragEvent on every
 * update-queue tick while enabled. It can keep coasting after the drag ends. OnDrag records the
 * latest pointer delta, and DoUpdate eases the smoothed delta toward it and then clears it.
 * OnEndDrag may start a coroutine that shrinks the delta each frame until both axes fall below
 * their minimum or a new drag begins.
 */
using System;
using System.Collections;
using Game.Common;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
	public class TouchPad : MonoBehaviour, IUpdatable, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		public event Action<Vector2> DragEvent;

		public event Action PointerDownEvent;

		public event Action PointerUpEvent;

		/// <summary>
		/// int.MaxValue means no pointer is currently dragging.
		/// </summary>
		private int _pointerId;

		private Vector2 _delta;

		private Vector2 _newDelta;

		[SerializeField]
		private float _dragDeltaLerpFactor;

		[SerializeField]
		private Vector2 _kineticDecelerationRate;

		[SerializeField]
		private Vector2 _minKineticDelta;

		protected virtual void OnEnable()
		{
			this._pointerId = int.MaxValue;
			UpdateQueue.AddToUpdateQueue(this);
		}

		protected virtual void OnDisable()
		{
			UpdateQueue.RemoveFromUpdateQueue(this);
		}

		private void OnDestroy()
		{
			this.DragEvent = null;
		}

		protected virtual void OnDrag()
		{
			if (this.DragEvent != null)
			{
				this.DragEvent(this._delta);
			}
		}

		public void OnDrag(BaseEventData eventData)
		{
			this.OnDrag(eventData as PointerEventData);
		}

		public void OnEndDrag(BaseEventData eventData)
		{
			this.OnEndDrag(eventData as PointerEventData);
		}

		/// <summary>
		/// The first drag event from a new pointer only resets both deltas, so that event's
		/// movement is not applied.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (this._pointerId != eventData.pointerId)
			{
				this._pointerId = eventData.pointerId;
				this._delta = Vector2.zero;
				this._newDelta = Vector2.zero;
			}
			else
			{
				this._newDelta = eventData.delta;
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (this._pointerId != eventData.pointerId)
			{
				return;
			}
			this._pointerId = int.MaxValue;
			// Coasting is skipped when the deceleration rates sum to zero or less.
			if (0f < this._kineticDecelerationRate.x + this._kineticDecelerationRate.y)
			{
				// The minimum takes the sign of the current delta on each axis, so the comparisons
				// below work in either direction.
				Vector2 minKineticDelta = this._minKineticDelta;
				if (this._delta.x < 0f)
				{
					minKineticDelta.x = -minKineticDelta.x;
				}
				if (this._delta.y < 0f)
				{
					minKineticDelta.y = -minKineticDelta.y;
				}
				// Coasting starts when either axis still exceeds its minimum in size. For example,
				// delta.x of -12 with a minimum of 5 gives a signed minimum of -5, and (-12 + 5) *
				// -5 = 35, which is above 0.
				if (0f < (this._delta.x - minKineticDelta.x) * minKineticDelta.x || 0f < (this._delta.y - minKineticDelta.y) * minKineticDelta.y)
				{
					base.StartCoroutine(this.KineticDeceleration(minKineticDelta));
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			this.PointerDownEvent.SafeInvoke();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			this.PointerUpEvent.SafeInvoke();
		}

		IUpdatable IUpdatable.next { get; set; }

		IUpdatable IUpdatable.prev { get; set; }

		public void DoUpdate()
		{
			// Moves the delta a fixed fraction toward the new value. For example, with a factor of
			// 0.5, going from 0 toward 10 gives 5 and then 7.5.
			this._delta.x += (this._newDelta.x - this._delta.x) * this._dragDeltaLerpFactor;
			this._delta.y += (this._newDelta.y - this._delta.y) * this._dragDeltaLerpFactor;
			// Cleared each tick, so without fresh drag events the smoothed delta eases toward
			// zero.
			this._newDelta = Vector2.zero;
			this.OnDrag();
		}

		private IEnumerator KineticDeceleration(Vector2 minDelta)
		{
			for (;;)
			{
				yield return null;
				if (this._pointerId != int.MaxValue)
				{
					break;
				}
				// Multiplies each axis by its own deceleration rate every frame.
				this._delta.Scale(this._kineticDecelerationRate);
				// Stops only when both axes have dropped below their signed minimum.
				if ((this._delta.x - minDelta.x) * minDelta.x < 0f && (this._delta.y - minDelta.y) * minDelta.y < 0f)
				{
					break;
				}
				this.OnDrag();
			}
		}
	}
}
