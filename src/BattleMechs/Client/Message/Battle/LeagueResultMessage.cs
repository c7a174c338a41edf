namespace BattleMechs.Client.Message.Battle
{
    public class LeagueResultMessage
    {
        public int RewardHard;
        public int RewardSoft;
        public int RewardWp;
        public object /*??*/ Transition;
    }
}
