/*
 * Image whose fillAmount shows where a value lies between min and max, using a cached reciprocal
 * of the range that every range change and deserialization recompute.
 */
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	[AddComponentMenu("Game/UI/Image Float Value Range")]
	public class ImageFloatValueRange : Image, IFloatValueDependent, IRangeDependent, IRangeRelated
	{
		[SerializeField]
		private float _fillAmountRangeMin;

		private float _invRange;

		[SerializeField]
		private float _fillAmountRangeMax = 1f;

		public float floatValue
		{
			set
			{
				// Example: min 0, max 200 and value 50 give 50 × 0.005 = 0.25.
				fillAmount = (value - _fillAmountRangeMin) * _invRange;
			}
		}

		public float min
		{
			get
			{
				return _fillAmountRangeMin;
			}
			set
			{
				_fillAmountRangeMin = value;
				_invRange = 1f / (_fillAmountRangeMax - value);
			}
		}

		public float max
		{
			get
			{
				return _fillAmountRangeMax;
			}
			set
			{
				_fillAmountRangeMax = value;
				_invRange = 1f / (value - _fillAmountRangeMin);
			}
		}

		public override void OnAfterDeserialize()
		{
			base.OnAfterDeserialize();
			// _invRange is not serialized, so it is rebuilt after loading.
			_invRange = 1f / (_fillAmountRangeMax - _fillAmountRangeMin);
		}
	}
}
