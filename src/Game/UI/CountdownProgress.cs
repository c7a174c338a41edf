/*
 * Counts seconds down and feeds each component in _progressComponents a value mapped linearly from
 * the time left. StartCountdown derives the mapping, Update pushes it every frame, and Done
 * applies _zeroAction when time runs out.
 */
using Game.Common;
using UnityEngine;

namespace Game.UI
{
	public class CountdownProgress : MonoBehaviour, IFloatValueDependent
	{
		public enum ZeroAction
		{
			Stop,
			DeactivateGameObject,
			DestroyGameObject,
			Reset
		}

		[SerializeField]
		private float _floatValue;

		[SerializeField]
		private float _progressScale;

		[SerializeField]
		private float _progressOffset;

		[SerializeField]
		private MonoBehaviour[] _progressComponents;

		[SerializeField]
		private ZeroAction _zeroAction;

		private float _currentRangeFactor;

		private float _currentProgressOffset;

		public float floatValue
		{
			get
			{
				return _floatValue;
			}
			set
			{
				_floatValue = value;
				// Zero or less only stores the value; if the component is enabled, the next Update
				// reaches Done.
				if (0f < value)
				{
					StartCountdown();
				}
			}
		}

		protected virtual void Start()
		{
			if (0f < _floatValue)
			{
				StartCountdown();
			}
			else
			{
				base.enabled = false;
			}
		}

		protected virtual void OnDestroy()
		{
			_progressComponents = null;
		}

		private void StartCountdown()
		{
			// Each pass overwrites the factors, so the last component in the array sets them for
			// all.
			for (int i = 0; i < _progressComponents.Length; i++)
			{
				IRangeRelated rangeRelated = _progressComponents[i] as IRangeRelated;
				if (rangeRelated != null)
				{
					// Example: range 0..1, scale 1, offset 0 and 5 seconds give factor 0.2, so 2.5
					// seconds left pushes 0.5.
					float min = rangeRelated.min;
					float range = rangeRelated.max - min;
					_currentProgressOffset = _progressOffset * range + min;
					_currentRangeFactor = range * _progressScale / _floatValue;
				}
				else
				{
					// Without a range, scale and offset apply directly to raw seconds.
					_currentProgressOffset = _progressOffset;
					_currentRangeFactor = _progressScale / _floatValue;
				}
			}
			GameObject gameObject = base.gameObject;
			if (!gameObject.activeInHierarchy)
			{
				gameObject.SetActive(true);
			}
			base.enabled = true;
		}

		private void Update()
		{
			_floatValue -= Time.deltaTime;
			if (_floatValue < 0f)
			{
				Done();
			}
			else
			{
				float floatValue = _floatValue * _currentRangeFactor + _currentProgressOffset;
				for (int i = 0; i < _progressComponents.Length; i++)
				{
					((IFloatValueDependent)_progressComponents[i]).floatValue = floatValue;
				}
			}
		}

		protected virtual void Done()
		{
			// Stop pushes the raw serialized offset, not the range-mapped one, then disables the
			// component.
			if (_zeroAction == ZeroAction.Stop)
			{
				for (int i = 0; i < _progressComponents.Length; i++)
				{
					((IFloatValueDependent)_progressComponents[i]).floatValue = _progressOffset;
				}
				base.enabled = false;
			}
			else if (_zeroAction == ZeroAction.DeactivateGameObject)
			{
				base.gameObject.SetActive(false);
			}
			else if (_zeroAction == ZeroAction.Reset)
			{
				// Reset zeroes the views but stays enabled, so Done runs again each frame while
				// the value stays negative.
				for (int j = 0; j < _progressComponents.Length; j++)
				{
					((IFloatValueDependent)_progressComponents[j]).floatValue = 0f;
				}
			}
			else
			{
				Object.Destroy(base.gameObject);
			}
		}
	}
}
