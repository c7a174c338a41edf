/*
 * Forwards each drag on this object to subscribers, together with the finger id and start position
 * stored on it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragCatcher : MonoBehaviour, IDragHandler
{
    public int fingerId;
    public Vector2 originalPos;

    public event Action<PointerEventData, int, Vector2> OnDragCalled;

    #region Assign event triggers

    public void OnDrag( PointerEventData pe )
    {
        if ( OnDragCalled != null )
            OnDragCalled(pe, fingerId, originalPos);
    }

    #endregion
}
