/*
 * Once, in Awake, replaces each listed Text's content with its localized text, using the current
 * content as the key, then drops the array and destroys this component.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	[AddComponentMenu("Game/UI/Localization/Text List Localization")]
	public class TextListLocalization : MonoBehaviour
	{
		[SerializeField]
		private Text[] _textComponents;

		private void Awake()
		{
			for (int i = 0; i < _textComponents.Length; i++)
			{
				Text text = _textComponents[i];
				text.text = Localization.Localization.GetText(text.text, true);
			}
			_textComponents = null;
			Object.Destroy(this);
		}
	}
}
