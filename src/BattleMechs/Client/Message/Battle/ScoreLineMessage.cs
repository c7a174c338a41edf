/*
 * One player's score row: player, team and squad IDs, store, kills, deaths, frags, damage, capture
 * figures, earned exp, hard currency and other currencies.
 */
namespace BattleMechs.Client.Message.Battle
{
    public class ScoreLineMessage
    {
        public long CaptureScores;
        public int Frags;
        public string SquadId;
        public long capturedPoints;
        public long damage;
        public int deaths;
        public int exp;
        public int hard;
        public int kills;
        public Collection<IdWithLong> money;
        public string playerId;
        public string store;
        public string teamId;
    }
}
