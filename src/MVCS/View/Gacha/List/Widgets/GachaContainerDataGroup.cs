/*
 * Binds GachaContainerSettings entries to GachaContainerItemRenderer items for the lottery list.
 */
using BattleMechs.Client.Message.Gacha;

namespace MVCS.View.Gacha.List.Widgets
{
    public class GachaContainerDataGroup : Solvovel.App.Components.Links.DataGroup.DataGroup<GachaContainerSettings, GachaContainerItemRenderer>
    {
    }
}
