/*
 * Counts seconds down in a Text, showing whole seconds through _format. Internally _floatValue is
 * kept one higher than the public value, and an _intValue of zero marks that the setter has not
 * run, so Awake and Start can tell a serialized start value from one set in code.
 */
using Game.Common;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class CountdownText : MonoBehaviour, IFloatValueDependent
	{
		public enum ZeroAction
		{
			Stop,
			DeactivateGameObject,
			DestroyGameObject
		}

		[SerializeField]
		private float _floatValue;

		private int _intValue;

		[SerializeField]
		private Text _text;

		[SerializeField]
		private ZeroAction _zeroAction;

		[SerializeField]
		private string _format = "{0}";

		public float floatValue
		{
			get
			{
				// Stored one higher so truncation in Update shows 1 during the last second and
				// reaches 0 only once the public value is negative.
				return _floatValue - 1f;
			}
			set
			{
				_floatValue = value + 1f;
				if (0f < value)
				{
					StartCountdown();
				}
				else
				{
					_intValue = -1;
				}
			}
		}

		protected virtual void Awake()
		{
			if (_intValue == 0)
			{
				// Applies the same +1 shift to a serialized value the setter never saw.
				_floatValue++;
			}
			if (_text == null)
			{
				_text = GetComponentInChildren<Text>();
			}
		}

		protected virtual void Start()
		{
			if (!_format.Equals("{0}"))
			{
				_format = Localization.Localization.GetText(_format, true);
			}
			_text.text = string.Empty;
			if (_intValue == 0)
			{
				// Greater than 1.001 means a serialized value above about 0.001 seconds.
				if (1.001f < _floatValue)
				{
					StartCountdown();
				}
				else
				{
					base.enabled = false;
				}
			}
		}

		protected virtual void OnDestroy()
		{
			_text = null;
		}

		private void StartCountdown()
		{
			GameObject gameObject = base.gameObject;
			if (!gameObject.activeInHierarchy)
			{
				gameObject.SetActive(true);
			}
			_intValue = int.MaxValue;
			base.enabled = true;
		}

		private void Update()
		{
			_floatValue -= Time.deltaTime;
			// Example: 2.5 s left is stored as 3.5 and shows 3.
			int count = (int)_floatValue;
			if (count <= 0)
			{
				Done();
			}
			else if (_intValue != count)
			{
				_intValue = count;
				UpdateText(_intValue);
			}
		}

		protected virtual void Done()
		{
			if (_zeroAction == ZeroAction.Stop)
			{
				UpdateText(_intValue);
				base.enabled = false;
			}
			else if (_zeroAction == ZeroAction.DeactivateGameObject)
			{
				_text.text = string.Empty;
				base.gameObject.SetActive(false);
			}
			else
			{
				Object.Destroy(base.gameObject);
			}
			_intValue = -1;
		}

		protected virtual void UpdateText(int count)
		{
			UpdateText((object)count);
		}

		protected void UpdateText(object value)
		{
			_text.text = string.Format(_format, value);
		}
	}
}
