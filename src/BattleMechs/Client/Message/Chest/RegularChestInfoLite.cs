/*
 * Extends ChestInfoLite with the chest's video ad state.
 */
namespace BattleMechs.Client.Message.Chest
{
    public class RegularChestInfoLite : ChestInfoLite
    {
        public VideoAdStateMessage VideoAdStateMessage;
    }
}
