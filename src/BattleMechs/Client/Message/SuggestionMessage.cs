/*
 * One suggested item: its type, name, level and rank, costs in three currencies, matchmaking
 * levels now and next, completed quests and an analytics string.
 */
namespace BattleMechs.Client.Message
{
    public class SuggestionMessage
    {
        public string analyticBundle;
        public Collection<string> completedQuests;
        public int count;
        public int currentMatchmakingLevel;
        public int displayLevel;
        public int hcCost;
        public string id;
        public int level;
        public string name;
        public int nextMatchmakingLevel;
        public int rank;
        public int rpCost;
        public int scCost;
        public string type;
    }
}
