/*
 * Binds the exclude-selection panel's title, counter and start button through link keys. SetCount
 * fills them from the number of selected exclusions and the number required.
 */
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class ExcludeWidgetLinks : LinkNode
	{
		public UnityEvent OnStartGacha
		{
			get
			{
				return StartGameButton.OnClick;
			}
		}


		public FadeInOutAnimation VisibilityAnimation
		{
			get
			{
				return RequireLinks<FadeInOutAnimation>(string.Empty);
			}
		}

		private ButtonLinks StartGameButton
		{
			get
			{
				return RequireLinks<ButtonLinks>("#startGameButton");
			}
		}

		private CounterLinks ExcludeCounter
		{
			get
			{
				return RequireLinks<CounterLinks>("#excludeCounter");
			}
		}

		private Text Title
		{
			get
			{
				return GetComponent<Text>("#title");
			}
		}

		public void SetCount(int current, int total)
		{
			// With no exclusions required, the counter is hidden and a no-excludes title is shown.
			// Otherwise the title shows the total and the counter shows, for example, "2" and
			// "/3".
			if (total <= 0)
			{
				Title.TrySetText(Game.Localization.Localization.GetFormattedText("gacha/lucky/help_lottery_start_no_excludes", total));
				ExcludeCounter.TrySetVisible(false);
			}
			else
			{
				Title.TrySetText(Game.Localization.Localization.GetFormattedText("gacha/lucky/exclude_hint", total));
				ExcludeCounter.Value.TrySetText(current.ToString());
				ExcludeCounter.Total.TrySetText("/" + total);
			}

			// The start button is enabled only once current reaches total. With a total of 0 or
			// less, any non-negative current enables it.
			StartGameButton.Button.interactable = current >= total;
		}
	}
}
