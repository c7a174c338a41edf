/*
 * On-screen joystick that turns the pointer position, relative to its transform, into a touch
 * vector and a length scaled so that _maxRadius maps to 1. The screen-space origin and radius come
 * from the transform, recomputed at Start and on a press after the transform has changed. Moves
 * update VectorTouch and VectorLength and raise VectorChangedEvent with the Vector property only
 * while exactly one pointer is down. Releasing the last pointer, pausing, the match finishing or a
 * battle view appearing resets everything to zero and raises the event.
 */
using System;
using Game.Core;
using Game.Match;
using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Game.UI
{
	public class VirtualJoystick : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler, IEventSystemHandler
	{
		[SerializeField]
		private float _maxRadius;
		/// <summary>
		/// Screen length of _maxRadius measured along world x, plus its reciprocal so each update
		/// multiplies instead of dividing.
		/// </summary>
		private float _maxScreenSpaceLength;
		private float _invMaxScreenSpaceLength;
		/// <summary>
		/// Number of pointers currently pressed on the joystick.
		/// </summary>
		private int _touchesCount;
		public Vector2 ScreenSpaceOrigin { get; private set; }

		protected Vector2 Vector { get; set; }

		protected Vector2 VectorTouch { get; set; }

		protected float VectorLength { get; set; }

		public float MaxRadius
		{
			get
			{
				return this._maxRadius;
			}
		}

		public event Action<Vector2> VectorChangedEvent;

		private void Start()
		{
			this.UpdateScreenSpaceMetrics();
			if (Match.Match.instance != null)
			{
				Match.Match.instance.MatchFinishedEvent += OnMatchFinished;
			}
			MatchContext.BattleViewsNavigator.OnViewAppeared += ViewAppeared;
		}

		private void OnDisable()
		{
			this.Vector = Vector2.zero;
			this.VectorTouch = Vector2.zero;
			this.VectorLength = 0f;
			this._touchesCount = 0;
		}

		protected virtual void OnDestroy()
		{
			this.VectorChangedEvent = null;
			if (Match.Match.instance != null)
			{
				Match.Match.instance.MatchFinishedEvent -= OnMatchFinished;
			}
			if (MatchContext.BattleViewsNavigator != null)
			{
				MatchContext.BattleViewsNavigator.OnViewAppeared -= ViewAppeared;
			}
		}

		private void OnApplicationPause(bool state)
		{
			if (state)
			{
				this.ResetVector();
			}
		}

		private void UpdateScreenSpaceMetrics()
		{
			// The world position is used as the origin that pointer positions, which are in screen
			// pixels, are compared against.
			this.ScreenSpaceOrigin = base.transform.position;
			Vector3 radiusPoint = base.transform.TransformPoint(new Vector3(this._maxRadius, 0f, 0f));
			this._maxScreenSpaceLength = radiusPoint.x - this.ScreenSpaceOrigin.x;
			this._invMaxScreenSpaceLength = 1f / this._maxScreenSpaceLength;
		}

		public void OnPointerDown(PointerEventData data)
		{
			this._touchesCount++;
			// Clearing hasChanged here means later presses skip recomputing until the transform
			// moves again.
			if (base.transform.hasChanged)
			{
				base.transform.hasChanged = false;
				this.UpdateScreenSpaceMetrics();
			}
			this.UpdateVector(data.position);
		}

		public void OnDrag(PointerEventData data)
		{
			// Drags that arrive without a recorded press are ignored.
			if (this._touchesCount > 0)
			{
				this.UpdateVector(data.position);
			}
		}

		public void OnPointerUp(PointerEventData data)
		{
			// Only releasing the last pointer resets the joystick; earlier releases only lower the
			// count.
			this._touchesCount--;
			if (this._touchesCount > 0)
			{
				return;
			}
			this.ResetVector();
		}

		protected virtual void OnVectorChanged()
		{
			if (this.VectorChangedEvent != null)
			{
				this.VectorChangedEvent(this.Vector);
			}
		}

		private void UpdateVector(Vector2 position)
		{
			Vector2 offset = position - this.ScreenSpaceOrigin;
			float magnitude = offset.magnitude;
			Vector2 vectorTouch;
			float vectorLength;
			// Example: with a length of 100 px, an offset of (30, 40) has magnitude 50, giving a
			// length of 0.5 and a touch vector of (0.3, 0.4). An offset of (300, 400) is clamped
			// to a length of 1 and a vector of (0.6, 0.8).
			if (magnitude < this._maxScreenSpaceLength)
			{
				vectorLength = magnitude * this._invMaxScreenSpaceLength;
				vectorTouch = offset * this._invMaxScreenSpaceLength;
			}
			else
			{
				vectorLength = 1f;
				vectorTouch = offset / magnitude;
			}
			// With two or more pointers down, the computed values are discarded and no event
			// fires.
			if (this._touchesCount == 1)
			{
				this.VectorTouch = vectorTouch;
				this.VectorLength = vectorLength;
				this.OnVectorChanged();
			}
		}

		private void ResetVector()
		{
			this.Vector = Vector2.zero;
			this.VectorTouch = Vector2.zero;
			this.VectorLength = 0f;
			this._touchesCount = 0;
			this.OnVectorChanged();
		}

		private void OnMatchFinished(MatchState newMatchState, MatchState prevMatchState)
		{
			this.ResetVector();
		}

		private void ViewAppeared(IBattleView sender)
		{
			this.ResetVector();
		}
	}
}
