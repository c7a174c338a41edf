/*
 * Once, in Awake, replaces each listed TextMesh's text with its localized form, using the current
 * text as the key, then drops the array and destroys this component.
 */
using Game.Localization;
using UnityEngine;

namespace Game.UI
{
	[AddComponentMenu("Game/UI/Localization/Text Mesh List Localization")]
	public class TextMeshListLocalization : MonoBehaviour
	{
		[SerializeField]
		private TextMesh[] _textMeshes;

		private void Awake()
		{
			for (int i = 0; i < _textMeshes.Length; i++)
			{
				TextMesh textMesh = _textMeshes[i];
				textMesh.text = Localization.Localization.GetText(textMesh.text, true);
			}
			_textMeshes = null;
			Object.Destroy(this);
		}
	}
}
