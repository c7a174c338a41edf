/*
 * Exposes the Button, found on the root or on '#button', and its click event.
 */
using UnityEngine.UI;

namespace Solvovel.App.Components.Links.Common
{
	public class ButtonLinks : WidgetLinks
	{
		/// <summary>
		/// Lookup order: the root object first, then '#button'; the static array is passed as the
		/// params argument each time.
		/// </summary>
		private static readonly string[] ButtonRefs = new string[2]
		{
			string.Empty,
			"#button"
		};

		public Button Button => GetComponent<Button>(ButtonRefs);

		public Button.ButtonClickedEvent OnClick => Button.onClick;
	}
}
