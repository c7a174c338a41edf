namespace BattleMechs.Client.Message.Gacha
{
    public class GachaOpenMessage
    {
        public string ContainerId;
        public string PresetType;
        public int SelectedIndex;
        public byte Count;
    }
}
