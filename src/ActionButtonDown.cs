/*
 * Invokes the optional OnClickAction callback as soon as a pointer presses down on this object.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class ActionButtonDown : MonoBehaviour, IPointerDownHandler
{
	public Action OnClickAction;

	public void OnPointerDown(PointerEventData eventData)
	{
		if (OnClickAction != null)
			OnClickAction();
	}
}
