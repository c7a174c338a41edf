// Stand-in for the Unity engine (UnityEngine.EventSystems): the data passed to event handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual bool used
		{
			get { return m_Used; }
		}

		public virtual void Reset()
		{
			m_Used = false;
		}

		public virtual void Use()
		{
			m_Used = true;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set
			{
				if (m_EventSystem != null)
					m_EventSystem.SetSelectedGameObject(value, this);
			}
		}
	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{
			moveVector = Vector2.zero;
			moveDir = MoveDirection.None;
		}

		public Vector2 moveVector { get; set; }
		public MoveDirection moveDir { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public enum FramePressState
		{
			Pressed,
			Released,
			PressedAndReleased,
			NotChanged
		}

		public List<GameObject> hovered = new List<GameObject>();

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			clickTime = 0f;
			clickCount = 0;
			scrollDelta = Vector2.zero;
			useDragThreshold = true;
			dragging = false;
			button = InputButton.Left;
		}

		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; private set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool useDragThreshold { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }

		private GameObject m_PointerPress;

		public GameObject pointerPress
		{
			get { return m_PointerPress; }
			set
			{
				if (m_PointerPress == value)
					return;
				lastPress = m_PointerPress;
				m_PointerPress = value;
			}
		}

		public Camera enterEventCamera
		{
			get { return null; }
		}

		public Camera pressEventCamera
		{
			get { return null; }
		}

		public bool IsPointerMoving()
		{
			return delta.sqrMagnitude > 0f;
		}

		public bool IsScrolling()
		{
			return scrollDelta.sqrMagnitude > 0f;
		}
	}

	public struct RaycastResult
	{
		private GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			set { m_GameObject = value; }
		}

		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;

		public bool isValid
		{
			get { return m_GameObject != null; }
		}

		public void Clear()
		{
			this = default(RaycastResult);
		}
	}
}
