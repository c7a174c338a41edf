/*
 * Null-tolerant setters for Text: the text or color is set only when the component exists. Unity's
 * null check also skips destroyed components.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solvovel.App.Components.Links.Common
{
	public static class CommonLinksExtensions
	{
		public static void TrySetText(this Text textComponent, string text)
		{
			if (textComponent != null)
			{
				textComponent.text = text;
			}
		}

		public static void TrySetColor(this Text textComponent, Color color)
		{
			if (textComponent != null)
			{
				textComponent.color = color;
			}
		}
	}
}
