/*
 * Debug control that maps a fraction onto the range valueMin..valueMax, shows the result in
 * valueCaption, and passes it to OnOkClicked when clicked. Step sets how many positions the child
 * Scrollbar snaps to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugSimpleValueButton : DebugButton
{
    public Text valueCaption;
    public Text okCaption;

    public float valueMax = 10;
    public float valueMin;
    public bool discrete;

    private float _value;

    public event Action<float> OnOkClicked;

    public float Value
    {
        set
        {
            // The incoming value is a fraction of the range. With min 0 and max 10, 0.5 stores 5,
            // and 1.2 stores 12, which is clamped to 10. The getter returns the mapped value, not
            // the fraction.
            _value = Mathf.Clamp((valueMax - valueMin) * value + valueMin, valueMin, valueMax);
            // Non-discrete values show three decimals, so 3.14159 is displayed as 3.142.
            valueCaption.text = discrete ? Mathf.RoundToInt(_value).ToString() : (Mathf.Round(_value * 1000) / 1000).ToString();
        }
        get { return _value; }
    }

    public float Step
    {
        set
        {
            if (value > 0)
            {
                // Both ends count as positions: a range of 0..10 with step 2.5 gives 10 / 2.5 + 1
                // = 5 steps. A step of zero or less sets 0, which leaves the scrollbar continuous.
                GetComponentInChildren<Scrollbar>().numberOfSteps = (int)((valueMax - valueMin) / value) + 1;
            }
            else
            {
                GetComponentInChildren<Scrollbar>().numberOfSteps = 0;
            }
        }
    }

    public override void Click()
    {
        base.Click();
        if (OnOkClicked != null)
        {
            OnOkClicked(Value);
        }
    }
}
