/*
 * Adds an '#icon' Image to the text links; subclasses may override where it is found.
 */
using UnityEngine.UI;

namespace Solvovel.App.Components.Links.Common
{
	public class WidgetLinks : TextLinks
	{
		public virtual Image Icon => GetComponent<Image>("#icon");
	}
}
