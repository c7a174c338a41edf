/*
 * Overrides the base button so that a click sends the input field's current text through Apply
 * instead of raising Clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugEditValueButton : DebugButton
{
	public InputField InputField;

	public event Action<string> Apply;

	public override void Click()
	{
		if (Apply != null) Apply(InputField.text);
	}
}
