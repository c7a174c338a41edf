/*
 * Debug control that holds a clamped number and a disabled flag, and passes both to ValueChanged
 * on every Click. Plus and Minus move the value by ValueStep, and Disable sets the flag. Each of
 * them ends by calling Click, so listeners see the result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugValueButton : DebugButton
{
    public Text ValueCaption;
    public Text DisableCaption;

    public float ValueMax = 10;
    public float ValueMin;
    public float ValueStep = 1;

    private bool _disabled;
    private float _value;

    public event Action<float, bool> ValueChanged;

    public bool Disabled
    {
        set
        {
            _disabled = value;
            UpdateDisable();
        }
        get { return _disabled; }
    }

    public float Value
    {
        set
        {
            // The value is clamped to ValueMin..ValueMax. With the defaults of 0..10 and step 1,
            // pressing Plus at 10 keeps 10.
            _value = Mathf.Clamp(value, ValueMin, ValueMax);
            ValueCaption.text = _value.ToString();
        }
        get { return _value; }
    }

    public override void Click()
    {
        base.Click();
        // Listeners get the flag together with the value, so a disabled control still reports its
        // last value, marked as disabled.
        ValueChanged(Value, Disabled);
    }

    public void Plus()
    {
        // While disabled, the first + or - only clears the flag and leaves the value unchanged, as
        // the disable caption tells the user.
        if (Disabled)
        {
            Disabled = false;
        }
        else
        {
            Value += ValueStep;
        }
        Click();
    }

    public void Minus()
    {
        if (Disabled)
        {
            Disabled = false;
        }
        else
        {
            Value -= ValueStep;
        }
        Click();
    }

    public void Disable()
    {
        Disabled = true;
        Click();
    }

    private void UpdateDisable()
    {
        DisableCaption.text = Disabled ? "Disabled: click on +-" : "Disable";
    }
}
