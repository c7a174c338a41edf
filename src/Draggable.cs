/*
 * Moves baseObject by each drag delta, divided by this transform's world scale to turn screen
 * movement into anchored units.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Draggable : MonoBehaviour, IDragHandler
{
    public RectTransform baseObject;

    public void OnDrag(PointerEventData eventData)
    {
        baseObject.anchoredPosition += new Vector2(eventData.delta.x/this.transform.lossyScale.x, eventData.delta.y/this.transform.lossyScale.y);
    }
}
