/*
 * Exposes a Unity UI Slider through the shared float-value and range interfaces. It forwards
 * floatValue, min and max straight to the slider's value, minValue and maxValue.
 */
using Game.Common;
using UnityEngine.UI;
namespace Game.UI
{
	[UnityEngine.AddComponentMenu("Game/UI/Slider Float Value Range")]
	public class SliderFloatValueRange : Slider, IFloatValueDependent, IRangeDependent, IRangeRelated
	{
		public float floatValue
		{
			get
			{
				return base.value;
			}
			set
			{
				base.value = value;
			}
		}
		public float min
		{
			get
			{
				return base.minValue;
			}
			set
			{
				base.minValue = value;
			}
		}
		public float max
		{
			get
			{
				return base.maxValue;
			}
			set
			{
				base.maxValue = value;
			}
		}
	}
}
