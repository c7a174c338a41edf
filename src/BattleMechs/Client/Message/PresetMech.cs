namespace BattleMechs.Client.Message
{
    public class PresetMech
    {
        public Collection<PresetMechEquip> Equip;
        public string Id;
        public bool IsAlive;
        public Collection<SlotsKeyValuePair> ItemId;
        public int Level;
        public int PresetIndex;
        public int Rank;
        public string SkinId;
        public int SlotNumber;
    }
}
