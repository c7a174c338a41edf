namespace BattleMechs.Client.Message.Chest
{
    /// <summary>
    /// Fill state and timing of a chest slot.
    /// </summary>
    public class ChestInfoLite
    {
        public int Capacity;
        public string ChestType;
        public int CurrentCount;
        public float OpenDuration;
        public long ServerDeltaTime;
    }
}
