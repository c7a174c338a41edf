/*
 * Text component whose write-only floatValue sets the text by formatting the value with the
 * serialized format string.
 */
using Game.Common;
using UnityEngine.UI;

namespace Game.UI
{
	[global::UnityEngine.AddComponentMenu("Game/UI/Text Float Value")]
	public class TextFloatValue : Text, IFloatValueDependent
	{
		[global::UnityEngine.SerializeField]
		private string _format;

		public float floatValue
		{
			set
			{
				text = string.Format(_format, value);
			}
		}
	}
}
