namespace BattleMechs.Client.Message
{
    public class EquipmentFullTypeMessage
    {
        public string id;
        public bool inShop;
        public int level;
        public int minPlayerLevel;
        public int rank;
        public Collection<IdWithLong> shardPrice;
    }
}
