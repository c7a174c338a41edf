/*
 * Writes each value it receives into a TextMesh through _format, falling back to a child TextMesh
 * found in Awake.
 */
using Game.Common;
using UnityEngine;

namespace Game.UI
{
	public class FloatValueText : MonoBehaviour, IFloatValueDependent
	{
		[SerializeField]
		private string _format;

		[SerializeField]
		private TextMesh _textMesh;

		public float floatValue
		{
			set
			{
				// {0} takes the value, so "{0:0.0}" shows 7.26 as 7.3.
				_textMesh.text = string.Format(_format, value);
			}
		}

		protected virtual void Awake()
		{
			if (_textMesh == null)
			{
				_textMesh = GetComponentInChildren<TextMesh>();
			}
		}

		protected virtual void OnDestroy()
		{
			_format = null;
			_textMesh = null;
		}
	}
}
