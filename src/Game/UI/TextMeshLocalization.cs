/*
 * Localizes the TextMesh on the same GameObject once in Awake, using its current text as the key,
 * then removes this component.
 */
using Game.Localization;
using UnityEngine;

namespace Game.UI
{
	[AddComponentMenu("Game/UI/Localization/Text Mesh Localization")]
	public class TextMeshLocalization : MonoBehaviour
	{
		private void Awake()
		{
			TextMesh component = GetComponent<TextMesh>();
			component.text = Localization.Localization.GetText(component.text, true);
			Object.Destroy(this);
		}
	}
}
