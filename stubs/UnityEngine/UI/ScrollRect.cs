// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect. It keeps its settings and its
// normalized position, moves its content when the content is larger than the viewport, follows
// drags, and raises onValueChanged in LateUpdate when the position changed. There is no elastic
// or inertial motion: velocity is only held. A scroll view enabled in a frame is laid out at that
// frame's end (its LateUpdate), as the canvas rebuilds the layout it was marked for on enable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[SelectionBase]
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler,
		IScrollHandler, ILayoutElement, ILayoutGroup
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{ }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_Velocity;
		[NonSerialized] private bool m_Dragging;
		private Vector2 m_HeldPosition;
		[NonSerialized] private Vector2 m_PrevPosition;
		[NonSerialized] private bool m_LayoutPending;

		protected ScrollRect()
		{ }

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		protected RectTransform viewRect
		{
			get
			{
				if (m_Viewport != null)
					return m_Viewport;
				return GetComponent<RectTransform>();
			}
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		/// <summary>
		/// How far the content's lower edge lies below the viewport's, and how much of the content
		/// the viewport cannot show, along one axis, in the viewport's units.
		/// </summary>
		private bool GetBounds(int axis, out float hidden, out float offset)
		{
			hidden = 0f;
			offset = 0f;
			var view = viewRect;
			if (m_Content == null || view == null)
				return false;
			float scale = m_Content.localScale[axis];
			float contentSize = m_Content.rect.size[axis] * scale;
			float viewSize = view.rect.size[axis];
			float contentMin = m_Content.localPosition[axis] + m_Content.rect.min[axis] * scale;
			float viewMin = view.rect.min[axis];
			hidden = contentSize - viewSize;
			offset = viewMin - contentMin;
			return hidden > 0f;
		}

		/// <summary>
		/// From the content's place when it is larger than the viewport; otherwise the position last
		/// set is held.
		/// </summary>
		private float GetNormalizedPosition(int axis)
		{
			float hidden, offset;
			if (!GetBounds(axis, out hidden, out offset))
				return m_HeldPosition[axis];
			return offset / hidden;
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			var held = m_HeldPosition;
			held[axis] = value;
			m_HeldPosition = held;

			float hidden, offset;
			if (!GetBounds(axis, out hidden, out offset))
				return;
			float delta = offset - value * hidden;
			if (Mathf.Abs(delta) <= 0.01f)
				return;
			var localPosition = m_Content.localPosition;
			localPosition[axis] += delta;
			m_Content.localPosition = localPosition;
			m_Velocity[axis] = 0f;
		}

		private void SetContentAnchoredPosition(Vector2 position)
		{
			if (m_Content == null)
				return;
			if (!m_Horizontal)
				position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical)
				position.y = m_Content.anchoredPosition.y;
			if (position != m_Content.anchoredPosition)
				m_Content.anchoredPosition = position;
		}

		public virtual void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_PrevPosition = normalizedPosition;
			m_LayoutPending = true;
		}

		protected override void OnDisable()
		{
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		public override bool IsActive()
		{
			return base.IsActive() && m_Content != null;
		}

		/// <summary>
		/// Lays the view out after it was enabled; raises onValueChanged once a frame when the
		/// normalized position moved.
		/// </summary>
		protected virtual void LateUpdate()
		{
			if (m_Content == null)
				return;
			if (m_LayoutPending)
			{
				m_LayoutPending = false;
				SetLayoutHorizontal();
				SetLayoutVertical();
			}
			var position = normalizedPosition;
			if (position != m_PrevPosition)
			{
				m_PrevPosition = position;
				m_OnValueChanged.Invoke(position);
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
				return;
			m_Velocity = Vector2.zero;
			m_Dragging = true;
		}

		/// <summary>
		/// Moves the content with the pointer along the enabled axes.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
				return;
			SetContentAnchoredPosition(m_Content.anchoredPosition + eventData.delta);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_Dragging = false;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive())
				return;
			Vector2 delta = data.scrollDelta;
			delta.y *= -1;
			if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
				delta.y = delta.x;
			if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
				delta.x = delta.y;
			SetContentAnchoredPosition(m_Content.anchoredPosition + delta);
		}

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual float minWidth { get { return -1; } }
		public virtual float preferredWidth { get { return -1; } }
		public virtual float flexibleWidth { get { return -1; } }
		public virtual float minHeight { get { return -1; } }
		public virtual float preferredHeight { get { return -1; } }
		public virtual float flexibleHeight { get { return -1; } }
		public virtual int layoutPriority { get { return -1; } }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}
}
