/*
 * A debug button that widens its layout to fit its caption and raises Clicked when pressed;
 * subclasses override Click to send other data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugButton : MonoBehaviour
{
	public Text Caption;

	public void Start()
	{
		if (gameObject.GetComponent<LayoutElement>() != null)
		{
			// Without a LayoutElement the button keeps its layout size and the caption may not
			// fit.
			gameObject.GetComponent<LayoutElement>().minWidth = Caption.preferredWidth;
		}
	}

	public event Action Clicked;

	public virtual void Click()
	{
		if (Clicked != null) Clicked();
	}
}
