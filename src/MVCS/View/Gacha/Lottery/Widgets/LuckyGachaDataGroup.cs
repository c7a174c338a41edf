/*
 * Renders LuckyGachaRewardData entries through LotteryGachaRewardItem renderers with the
 * placeholder data group behavior.
 */
using Solvovel.App.Components.Links.DataGroup;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class LuckyGachaDataGroup : PlaceholderDataGroup<LuckyGachaRewardData, LotteryGachaRewardItem>
	{
	}
}
