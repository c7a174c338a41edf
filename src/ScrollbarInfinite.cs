/*
 * A Scrollbar that forwards drag start, drag end and value changes to a DynamicScrollableList,
 * which must be assigned through SetScrollableList first. Awake deactivates the GameObject before
 * the base setup, so the bar stays hidden until something activates it. Forwarding happens only
 * while the component is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollbarInfinite : Scrollbar, IEndDragHandler, IDragHandler
{
    private DynamicScrollableList _list;

    protected override void Awake()
    {
        gameObject.SetActive(false);
        base.Awake();
    }

    public void SetScrollableList(DynamicScrollableList list)
    {
        _list = list;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // Pins the cross-axis coordinate to where the press started, so the base handle drag sees
        // movement along the scrollbar's own axis only.
        if (direction == Direction.BottomToTop || direction == Direction.TopToBottom)
        {
            eventData.position = new Vector2(eventData.pressPosition.x, eventData.position.y);
        }
        else
        {
            eventData.position = new Vector2(eventData.position.x, eventData.pressPosition.y);
        }
        base.OnDrag(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Does not call base.OnBeginDrag; the list handles the drag start instead.
        if (IsActive())
        {
            _list.OnScrollBeginDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(IsActive())
        {
            _list.OnScrollEndDrag(eventData);
        }
    }

    public void OnValueChanged(float value)
    {
        if (IsActive())
        {
            _list.OnScrollValueChanged(value);
        }
    }
}
