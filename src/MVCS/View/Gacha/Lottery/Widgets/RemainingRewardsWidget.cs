/*
 * Shows the rewards still left in the lottery as a list with a "left/total" counter, and exposes
 * its own fade animation.
 */
using System;
using System.Collections.Generic;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.Extensions;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class RemainingRewardsWidget : LinkNode, IDisposable
	{
		public DataGroup<LuckyGachaRewardData, GachaRewardItem> List
		{
			get
			{
				return RequireLinks<DataGroup<LuckyGachaRewardData, GachaRewardItem>>("#remainingRewardsList");
			}
		}
		public FadeInOutAnimation VisibilityAnimation
		{
			get
			{
				return RequireLinks<FadeInOutAnimation>(string.Empty);
			}
		}

		private CounterLinks Counter
		{
			get
			{
				return RequireLinks<CounterLinks>("#remainigRewardsCounter");
			}
		}
		public void SetRewards(List<LuckyGachaRewardData> items, int allItemsCount)
		{
			// The total is passed separately because items holds only the remaining rewards. For
			// example, 4 of 10 shows "4" and "/10".
			Counter.Total.text = "/" + allItemsCount;
			Counter.Value.text = items.Count.ToString();
			List.SetData(items);
		}

		public void Dispose()
		{
			// Disposes every rendered list item. The list itself stays in place.
			List.May(x=>
			         {
			x.Items.ForEach(item=>item.Dispose());
			});
		}
	}
}
