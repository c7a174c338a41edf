/*
 * Sets the EventSystem's pixel drag threshold once at start to a fixed fraction of the screen
 * diagonal, so it scales with resolution.
 */
using UnityEngine;
using UnityEngine.EventSystems;


[RequireComponent(typeof(EventSystem))]
public class ChangeDragSensitivityByHeight : MonoBehaviour {

    public float percentage = 0.015f;

	// Use this for initialization
	public void Start ()
	{
	    // For example, at 1920x1080 the diagonal is about 2202.9; times 0.015 that is 33.04,
	    // rounded up to 34 pixels.
	    int DPI = Mathf.CeilToInt(Mathf.Sqrt(Mathf.Pow(Screen.width, 2) + Mathf.Pow(Screen.height, 2))*percentage);

	    GetComponent<EventSystem>().pixelDragThreshold = DPI;
        Debug.LogFormat("[ChangeDragSensitivityByHeight] Pixel drag threshold set to {0}", DPI);
	}
}
