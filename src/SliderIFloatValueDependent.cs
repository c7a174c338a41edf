/*
 * Passes values and a range, received through IFloatValueDependent and IRangeDependent, to a
 * Slider on the same object. The Slider is looked up once and cached, and each setter does nothing
 * if there is no Slider.
 */
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

public class SliderIFloatValueDependent : MonoBehaviour, IFloatValueDependent, IRangeDependent
{
    private Slider _slider;

    private Slider slider
    {
        get
        {
            if (_slider == null)
            {
                _slider = gameObject.GetComponent<Slider>();
            }
            return _slider;
        }
    }

    /// <summary>
    /// Unity's Slider clamps its value to the current range, so min and max need to be set before
    /// the value.
    /// </summary>
    public float floatValue
    {
        set
        {
            if (slider != null)
            {
                slider.value = value;
            }
        }
    }

    public float min
    {
        set
        {
            if (slider != null)
            {
                slider.minValue = value;
            }
        }
    }

    public float max
    {
        set
        {
            if (slider != null)
            {
                slider.maxValue = value;
            }
        }
    }
}
