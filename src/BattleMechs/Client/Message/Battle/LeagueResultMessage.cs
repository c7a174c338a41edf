/*
 * Reports a battle's league outcome: the division change, the transition, and the RewardHard,
 * RewardSoft and RewardWp amounts.
 */
using BattleMechs.Client.Message.battle.League;

namespace BattleMechs.Client.Message.Battle
{
    public class LeagueResultMessage
    {
        public ChangeDivisionAction ChangeDivision;
        public int RewardHard;
        public int RewardSoft;
        public int RewardWp;
        public TransitionMessage Transition;
    }
}
