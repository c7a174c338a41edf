using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message.Gacha
{
    /// <summary>
    /// The board state of a monopoly container: the marker's cell and a reward per lap.
    /// </summary>
    public class MonopolyContainerSettings
    {
        public int CurrentPosition;
        public Collection<GachaRewardMessage> LapRewards;
    }
}
