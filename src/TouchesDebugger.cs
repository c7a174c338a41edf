/*
 * Builds a text report of touch input every frame and passes it to onDataUpdated. The report holds
 * the drag threshold in pixels and inches, each touching finger's position, and the first drag
 * distance seen for that finger. Update raycasts from the pointer and attaches a DragCatcher to
 * the top hit, whose drag events feed _minShift through OnDragHappened. OnDestroy removes every
 * DragCatcher in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchesDebugger : MonoBehaviour
{
	private string _data;
	private string _lastSelectedObject;
	public Action<string> onDataUpdated;
	/// <summary>
	/// Maps each finger id to its first non-zero drag distance in pixels. A finger that is not
	/// touching is reset to 0, but its key stays in the map.
	/// </summary>
	private readonly Dictionary<int, float> _minShift = new Dictionary<int, float>();
	private readonly List<int> _notProcessed = new List<int>();

	void OnDestroy()
	{
		FindObjectsOfType<DragCatcher>()
			.ToList()
			.ForEach(dc => Destroy(dc));
	}

	void Update()
	{
		_data = "Estimated DZp = " + EventSystem.current.pixelDragThreshold + "\n";
		_data += "Estimated DZi = " + (EventSystem.current.pixelDragThreshold / Screen.dpi) + "\n";

		_notProcessed.Clear();
		// Every known finger starts out marked absent. Fingers touching this frame are removed
		// from the list below, and the remaining ones are reset to zero.
		_notProcessed.AddRange(_minShift.Keys);

		for (int i = 0; i < Input.touchCount; i++)
		{
			var t = Input.GetTouch(i);

			if (_notProcessed.Contains(t.fingerId)) _notProcessed.Remove(t.fingerId);

			if (!_minShift.ContainsKey(t.fingerId)) _minShift.Add(t.fingerId, 0f);
			_data += $"TouchId = {t.fingerId}\nPosition = {t.position}\n" +
				$"CalculatedPos p = {_minShift[t.fingerId]}\n" +
				$"CalculatedPos i = {_minShift[t.fingerId] / Screen.dpi}\n";
		}

		foreach (var taskId in _notProcessed)
		{
			_minShift[taskId] = 0;
		}

		if (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			var pe = new PointerEventData(EventSystem.current);
			if (Input.mousePresent)
			{
				pe.pointerId = 0;
				pe.position = Input.mousePosition;
			}
			else
			{
				var t = Input.GetTouch(0);
				pe.pointerId = t.fingerId;
				pe.position = t.position;
			}

			var results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pe, results);

			if (results.Count > 0)
			{
				_lastSelectedObject = "SelectedObject = " + results[0].gameObject;
				var dCatcher = results[0].gameObject.GetComponent<DragCatcher>();
				if (dCatcher == null)
				{
					// The parent's IDragHandler is looked up only once, when the catcher is added.
					// The forwarding handler is attached only if a handler exists at that moment.
					dCatcher = results[0].gameObject.AddComponent<DragCatcher>();
					var drag = results[0].gameObject.transform.parent.GetComponent<IDragHandler>();
					if(drag != null)
					{
						dCatcher.OnDragCalled += (p, i, orPos) => { results[0].gameObject.transform.parent.GetComponent<IDragHandler>().OnDrag(p); };
					}
				}

				dCatcher.fingerId = pe.pointerId;
				dCatcher.originalPos = pe.position;
				// Removing the handler before adding it keeps OnDragHappened subscribed once, even
				// though this code runs on every frame the pointer is down.
				dCatcher.OnDragCalled -= OnDragHappened;
				dCatcher.OnDragCalled += OnDragHappened;
			}
		}

		_data += _lastSelectedObject;
		// Invoked without a null check, so a listener must be assigned before the first Update.
		onDataUpdated(_data);
	}

	private void OnDragHappened(PointerEventData pe, int fingerId, Vector2 originalPos)
	{
		// Example: originalPos (100, 100) and a drag position of (103, 104) give 5 pixels, which
		// the report shows as 0.03125 inches at 160 dpi. The value stays at 5 until the finger
		// lifts and the entry returns to 0.
		var delta = (originalPos - pe.position).magnitude;
		var absDelta = Mathf.Abs(delta);

		if (!_minShift.ContainsKey(fingerId)) _minShift.Add(fingerId, 0f);
		if (absDelta > Mathf.Epsilon && _minShift[fingerId] < Mathf.Epsilon) {
			_minShift[fingerId] = absDelta;
		}
	}
}
