/*
 * Settings of one game mode: name and type strings, enabled, new and squad flags, a league score
 * flag, and start and finish as longs.
 */
namespace BattleMechs.Client.Message
{
    public class ModeParams
    {
        public bool AvailableForSquads;
        public bool LeagueScoresEnabled;
        public bool modeEnabled;
        public long modeFinish;
        public string modeName;
        public long modeStart;
        public bool NewMode;
        public string modeType;
    }
}
