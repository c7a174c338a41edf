namespace BattleMechs.Client.Message
{
    public class Equipment
    {
        public string id;
        public int level;
        public int matchmakingLevel;
        public string mechId;
        public int rank;
        public int slotNumber;
    }
}
