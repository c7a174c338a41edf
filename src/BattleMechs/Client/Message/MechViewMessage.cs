namespace BattleMechs.Client.Message
{
    public class MechViewMessage
    {
        public int PresetIndex;
        public Collection<IdWithType> equipments;
        public int level;
        public int rank;
        public string skin;
        public int slot;
        public string typeId;
    }
}
