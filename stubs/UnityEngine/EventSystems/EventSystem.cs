// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem, which keeps the selected
// object. Nothing is drawn, so raycasts hit nothing; the host or a test delivers input itself
// through Click, PointerDown, PointerUp and Drag, which send the engine's events to an object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		[SerializeField] private int m_DragThreshold = 10;

		[System.NonSerialized] private GameObject m_CurrentSelected;
		[System.NonSerialized] private bool m_SelectionGuard;

		public static EventSystem current
		{
			get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
			set
			{
				int index = s_EventSystems.IndexOf(value);
				if (index >= 0)
				{
					s_EventSystems.RemoveAt(index);
					s_EventSystems.Insert(0, value);
				}
			}
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		/// <summary>
		/// Sends OnDeselect to the old selection and OnSelect to the new one.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
				return;
			if (selected == m_CurrentSelected)
				return;

			m_SelectionGuard = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		/// <summary>
		/// No graphic or collider is drawn, so nothing is hit.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		// Input delivered by the host or a test (the engine would take it from the screen).

		private static PointerEventData NewPointer(GameObject target, Vector2 position)
		{
			var eventData = new PointerEventData(current);
			eventData.pointerId = -1;
			eventData.position = position;
			eventData.pressPosition = position;
			return eventData;
		}

		/// <summary>
		/// Presses the pointer on target: pointer down goes to target or the first parent that
		/// handles it, as on a touch. Returns the event to pass to PointerUp.
		/// </summary>
		public static PointerEventData PointerDown(GameObject target, Vector2 position = default(Vector2))
		{
			var eventData = NewPointer(target, position);
			eventData.eligibleForClick = true;
			var pressed = ExecuteEvents.ExecuteHierarchy(target, eventData, ExecuteEvents.pointerDownHandler);
			if (pressed == null)
				pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			eventData.pointerPress = pressed;
			return eventData;
		}

		/// <summary>
		/// Releases a press from PointerDown: pointer up goes to the pressed object, and a click
		/// follows when the release is over the object that got the press.
		/// </summary>
		public static void PointerUp(PointerEventData eventData, GameObject releasedOver)
		{
			ExecuteEvents.Execute(eventData.pointerPress, eventData, ExecuteEvents.pointerUpHandler);
			var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(releasedOver);
			if (eventData.eligibleForClick && clickHandler != null && clickHandler == eventData.pointerPress)
				ExecuteEvents.Execute(eventData.pointerPress, eventData, ExecuteEvents.pointerClickHandler);
			eventData.eligibleForClick = false;
			eventData.pointerPress = null;
		}

		/// <summary>
		/// A tap on target: pointer down, pointer up and click. Returns whether an object took
		/// the click.
		/// </summary>
		public static bool Click(GameObject target, Vector2 position = default(Vector2))
		{
			var eventData = PointerDown(target, position);
			bool clicked = eventData.pointerPress != null && ExecuteEvents.CanHandleEvent<IPointerClickHandler>(eventData.pointerPress);
			PointerUp(eventData, target);
			return clicked;
		}

		/// <summary>
		/// A drag on target from one position to another in the given number of steps: begin
		/// drag, drag, end drag.
		/// </summary>
		public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps = 1)
		{
			var eventData = PointerDown(target, from);
			var dragged = ExecuteEvents.GetEventHandler<IDragHandler>(target);
			eventData.pointerDrag = dragged;
			eventData.eligibleForClick = false;
			ExecuteEvents.Execute(dragged, eventData, ExecuteEvents.initializePotentialDrag);
			ExecuteEvents.Execute(dragged, eventData, ExecuteEvents.beginDragHandler);
			eventData.dragging = true;
			if (steps < 1)
				steps = 1;
			for (int i = 1; i <= steps; i++)
			{
				var position = Vector2.Lerp(from, to, (float)i / steps);
				eventData.delta = position - eventData.position;
				eventData.position = position;
				ExecuteEvents.Execute(dragged, eventData, ExecuteEvents.dragHandler);
			}
			ExecuteEvents.Execute(dragged, eventData, ExecuteEvents.endDragHandler);
			eventData.dragging = false;
			eventData.pointerDrag = null;
			PointerUp(eventData, target);
		}
	}
}
