namespace BattleMechs.Client.Message.Chest
{
    public class RegularChestInfoLite
    {
        public string Capacity;
        public string ChestType;
        public int CurrentCount;
        public float OpenDuration;
        public long ServerDeltaTime;
        public VideoAdStateMessage VideoAdStateMessage;
    }
}
