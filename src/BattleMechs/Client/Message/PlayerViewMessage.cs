namespace BattleMechs.Client.Message
{
    public class PlayerViewMessage
    {
        public string CountryFlag;
        public int LastHangarPreset;
        public long damageByBattle;
        public long damageRecord;
        public string destroyedMechByBattle;
        public int destroyedMechRecord;
        public int level;
        public Collection<MechViewMessage> mechs;
        public string name;
        public string tag;
        public string winPercentage;
        public int winsByYear;
        public long winsSeries;
    }
}
