// Stand-in for the Unity engine (UnityEngine.EventSystems): ExecuteEvents, which sends an event
// to the handlers on a GameObject (or the first one up its parents), as the engine's input does.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, e) => h.OnInitializePotentialDrag((PointerEventData)e);
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);

		/// <summary>
		/// Calls the handler on every active, enabled component of target that implements T;
		/// returns whether there was one.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var handlers = GetHandlers<T>(target);
			foreach (var handler in handlers)
				functor(handler, eventData);
			return handlers.Count > 0;
		}

		/// <summary>
		/// Sends the event to target or the first of its parents that can handle it; returns that
		/// object, or null.
		/// </summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			var handlerObject = GetEventHandler<T>(root);
			if (handlerObject != null)
				Execute(handlerObject, eventData, callbackFunction);
			return handlerObject;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetHandlers<T>(go).Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null)
				return null;
			for (var t = root.transform; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject))
					return t.gameObject;
			}
			return null;
		}

		private static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
		{
			var result = new List<T>();
			if (go == null || !go.activeInHierarchy)
				return result;
			foreach (var component in go.GetComponents<Component>())
			{
				if (!(component is T handler))
					continue;
				var behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;
				result.Add(handler);
			}
			return result;
		}
	}
}
