/*
 * Gathers a battle's outcome data: team scores, own score, per-player score lines, a list of
 * rewards, separate repair and availablePremium rewards, league and chest results, and quests.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;

namespace BattleMechs.Client.Message.Battle
{
    public class BattleResultMessage
    {
        public BattleChestStatusMessage BattleChestStatusMessage;
        public LeagueResultMessage League;
        public int[] TeamScores;
        public Reward availablePremium;
        public bool complete;
        public int ownScores;
        public QuestList questList;
        public Reward repair;
        public List<Reward> rewards;
        public Collection<ScoreLineMessage> scores;
    }
}
