/*
 * Shows the finished-laps view: a lap counter text and one embedded LapProgressItem. Both are
 * filled from a pair of the lap number and its data.
 */
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using RSG;
using Solvovel.App.Utils.Extensions;

namespace MVCS.View.Gacha.Lottery.Widgets.LapProgress
{
	public class LapProgressFinished : LinkNode, IItemRenderer<Tuple<int, LapProgressData>>
	{
		public TextLinks Counter
		{
			get
			{
				return RequireLinks<TextLinks>("#lapCounter");
			}
		}

		public LapProgressItem Item
		{
			get
			{
				return RequireLinks<LapProgressItem>("#item");
			}
		}

		public void SetData (Tuple<int, LapProgressData> data)
		{
			// Item1 becomes the counter text and Item2 goes to the embedded item.
			Counter.Value.TrySetText(data.Item1.ToString());

			Item.SetData(data.Item2);
		}
	}
}
