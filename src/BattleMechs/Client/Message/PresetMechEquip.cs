namespace BattleMechs.Client.Message
{
    public class PresetMechEquip
    {
        public string ItemId;
        public int Level;
        public int Rank;
        public int SlotNumber;
    }
}
