/*
 * Button links for a button that can swap its visible content for a wait animation while something
 * is pending.
 */
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Solvovel.App.Components.Links.Common
{
	public class WaitButtonLinks : WidgetLinks
	{
		/// <summary>
		/// Tries the root object first, then '#button'.
		/// </summary>
		private static readonly string[] ButtonRefs = new string[2]
		{
			string.Empty,
			"#button"
		};

		public Button Button => GetComponent<Button>(ButtonRefs);

		/// <summary>
		/// Icon, label and value are looked up inside '#buttonContent', so they hide together with
		/// it.
		/// </summary>
		public override Image Icon => GetComponent<Image>("#buttonContent#icon");

		public override Text Label => GetComponent<Text>("#buttonContent#label");

		public override Text Value => GetComponent<Text>("#buttonContent#value");

		public GameObject ButtonContent => GetGameObject("#buttonContent");

		public GameObject WaitContent => GetGameObject("#waitAnimation");

		public Button.ButtonClickedEvent OnClick => Button.onClick;

		/// <summary>
		/// True shows the wait animation and hides the content; false does the reverse.
		/// </summary>
		public void SetWaitState(bool wait)
		{
			ButtonContent.TrySetActive(!wait);
			WaitContent.TrySetActive(wait);
		}
	}
}
