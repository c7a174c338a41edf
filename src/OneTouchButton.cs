/*
 * Button that ignores clicks made while more than one finger is on the screen, unless isMultitouch
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OneTouchButton : Button
{
    public bool isMultitouch;

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!IsActive() || !IsInteractable() || (!isMultitouch && Input.touchCount > 1))
        {
            return;
        }
        base.OnPointerClick(eventData);
    }
}
