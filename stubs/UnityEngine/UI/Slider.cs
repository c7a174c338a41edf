// Stand-in for the Unity engine (UnityEngine.UI): Slider and Scrollbar. They keep their value in
// range and raise onValueChanged when it changes; dragging moves the value along the handle's
// track when the track has a size.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{ }

		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		protected Slider()
		{ }

		public Direction direction { get { return m_Direction; } set { m_Direction = value; } }

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_MinValue == value)
					return;
				m_MinValue = value;
				Set(m_Value);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_MaxValue == value)
					return;
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				if (m_WholeNumbers == value)
					return;
				m_WholeNumbers = value;
				Set(m_Value);
			}
		}

		public virtual float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue))
					return 0f;
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers)
				newValue = Mathf.Round(newValue);
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback = true)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				m_OnValueChanged.Invoke(newValue);
		}

		private int axis
		{
			get { return (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? 0 : 1; }
		}

		private bool reverseValue
		{
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		/// <summary>
		/// Moves the value by the drag along the handle's track.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left)
				return;
			var track = m_HandleRect != null ? m_HandleRect.parent as RectTransform : null;
			if (track == null)
				return;
			float length = track.rect.size[axis];
			if (length <= 0f)
				return;
			// Moves by the pointer's delta, not to its position. Once the value is clamped at an
			// end, further motion past it is lost and the handle stops following the pointer.
			// Unity instead sets the value from where the pointer is on the track.
			float step = eventData.delta[axis] / length;
			normalizedValue = Mathf.Clamp01(normalizedValue + (reverseValue ? -step : step));
		}
	}

	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{ }

		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[Range(0f, 1f)] [SerializeField] private float m_Value;
		[Range(0f, 1f)] [SerializeField] private float m_Size = 0.2f;
		[Range(0, 11)] [SerializeField] private int m_NumberOfSteps;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		protected Scrollbar()
		{ }

		public Direction direction { get { return m_Direction; } set { m_Direction = value; } }

		/// <summary>
		/// Between 0 and 1, snapped to the steps when there are more than one.
		/// </summary>
		public float value
		{
			get
			{
				float val = m_Value;
				if (m_NumberOfSteps > 1)
					val = Mathf.Round(val * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				return val;
			}
			set { Set(value); }
		}

		public float size
		{
			get { return m_Size; }
			set { m_Size = Mathf.Clamp01(value); }
		}

		public int numberOfSteps
		{
			get { return m_NumberOfSteps; }
			set
			{
				if (m_NumberOfSteps == value)
					return;
				m_NumberOfSteps = value;
				Set(m_Value);
			}
		}

		public ScrollEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private void Set(float input, bool sendCallback = true)
		{
			float currentValue = m_Value;
			m_Value = Mathf.Clamp01(input);
			if (currentValue == value)
				return;
			if (sendCallback)
				m_OnValueChanged.Invoke(value);
		}

		private int axis
		{
			get { return (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? 0 : 1; }
		}

		private bool reverseValue
		{
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		/// <summary>
		/// Empty; Unity records the pointer's offset from the handle here for use during the drag.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData)
		{ }

		/// <summary>
		/// Moves the value by the drag over the part of the track the handle does not cover.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left)
				return;
			var track = m_HandleRect != null ? m_HandleRect.parent as RectTransform : null;
			if (track == null)
				return;
			float free = track.rect.size[axis] * (1f - size);
			if (free <= 0f)
				return;
			// A relative step, as in Slider.OnDrag; Unity places the value from the pointer's
			// position instead.
			float step = eventData.delta[axis] / free;
			value = Mathf.Clamp01(value + (reverseValue ? -step : step));
		}
	}
}
