/*
 * Records one battle as an array of BattleEvent subclasses, plus its map, matchmaking, spawn type
 * and store details.
 */
using BattleMechs.Client.Message.Battle.Event;

namespace BattleMechs.Client.Message.Battle
{
    public class BattleLog
    {
        public BattleEvent[] events;
        public string id;
        public int lastMechDamage;
        public string mapName;
        public int matchMakingLevel;
        public int matchedFinal;
        public int matchedPlayersCount;
        public string spawnType;
        public string store;
    }
}
