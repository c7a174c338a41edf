/*
 * Binds ContentItemInfo rewards to RewardsItemRenderer rows in a data group.
 */
namespace MVCS.View.Chest.Widgets
{
    public class RewardsDataGroup : Solvovel.App.Components.Links.DataGroup.DataGroup<BattleMechs.Client.Message.Gacha.Reward.ContentItemInfo, RewardsItemRenderer>
    {
    }
}
