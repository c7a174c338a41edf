/*
 * Pairs all buff definitions with the player's own buff state.
 */
namespace BattleMechs.Client.Message.Buff
{
    public class BuffsInfoMessage
    {
        public Collection<BuffInfo> BuffInfos;
        public PlayerBuffInfoMessage PlayerBuffs;
    }
}
