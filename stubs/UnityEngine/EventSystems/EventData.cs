// Stand-in for the Unity engine (UnityEngine.EventSystems): the data passed to event handlers.
namespace UnityEngine.EventSystems
{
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

	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{ }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			scrollDelta = Vector2.zero;
			dragging = false;
			button = InputButton.Left;
		}

		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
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
		public Vector3 worldPosition;
		public Vector2 screenPosition;

		public bool isValid
		{
			// Only the game object is checked; Unity's isValid also needs the result's raycaster
			// module, which this stub has no field for.
			get { return m_GameObject != null; }
		}
	}
}
