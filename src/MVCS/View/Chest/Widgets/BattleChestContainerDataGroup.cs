/*
 * Binds BattleChestInfoMessageWrapper data to BattleChestContainerItemRenderer items through
 * DynamicDataGroup, adding no members of its own.
 */
using GameUI;

namespace MVCS.View.Chest.Widgets
{
    using GameUI;
    using Battle;
    using Solvovel.App.Components.Links.DataGroup;
    
    public class BattleChestContainerDataGroup : DynamicDataGroup<BattleChestInfoMessageWrapper, BattleChestContainerItemRenderer>
    {
    }
}
