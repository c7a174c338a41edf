/*
 * Forwards OnClick to ClickEvent at most once per frame and ignores repeated calls within the same
 * frame.
 */
using UnityEngine;
using UnityEngine.Events;
public class SingleClickPerFrameButton : MonoBehaviour
{
    public UnityEvent ClickEvent;

    /// <summary>
    /// Starts at -1, so the first click always passes, since frameCount is never negative.
    /// </summary>
    private int prevFrame = -1;
    public void OnClick()
    {
        if (Time.frameCount == prevFrame) return;
        prevFrame = Time.frameCount;
        if (ClickEvent != null) ClickEvent.Invoke();
    }
}
