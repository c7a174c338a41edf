/*
 * Drives a slider and an optional "value/max" label: (3, 10) puts the slider at 3 of 10 and shows
 * "3/10".
 */
using Solvovel.App.Components.Links.Common;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class ProgressBarWidget : Widget
    {
        private Slider Slider { get { return @_.GetComponent<Slider>("#slider"); } }
        private Text Label { get { return @_.GetComponent<Text>("#progressValue"); } }

        public void SetValue(int value, int maxValue)
        {
            SetRoot();
            // The maximum is set first because a Unity Slider clamps its value to the current
            // range.
            Slider.maxValue = maxValue;
            Slider.value = value;
            if (Label != null)
            {
                Label.text = string.Format("{0}/{1}", value, maxValue);
            }
        }
    }
}
