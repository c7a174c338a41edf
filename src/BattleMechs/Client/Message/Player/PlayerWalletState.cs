/*
 * Wallet totals as longs: hard, soft, influence points and research points.
 */
namespace BattleMechs.Client.Message.Player
{
    public class PlayerWalletState
    {
        public long Hard;
        public long InfluencePoints;
        public long ResearchPoints;
        public long Soft;
    }
}
