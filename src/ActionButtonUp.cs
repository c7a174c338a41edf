/*
 * Invokes the optional OnClickAction callback when a pointer press on this object is released.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class ActionButtonUp : MonoBehaviour, IPointerUpHandler
{
	public Action OnClickAction;

	public void OnPointerUp (PointerEventData eventData)
	{
		if (OnClickAction != null)
			OnClickAction ();
	}
}
