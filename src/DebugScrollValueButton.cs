/*
 * Passes a slider's value through Apply as it changes; a click sends defaultValue instead.
 */
using System;
using UnityEngine;

public class DebugScrollValueButton : DebugButton
{
	public float defaultValue;

	public event Action<float> Apply;

	public void OnValueChanged(float val)
	{
		Apply(val);
	}

	public override void Click()
	{
		Apply(defaultValue);
	}
}
