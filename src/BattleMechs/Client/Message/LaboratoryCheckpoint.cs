namespace BattleMechs.Client.Message
{
    /// <summary>
    /// A prize mark on the laboratory progress bar and the research points it gives.
    /// </summary>
    public class LaboratoryCheckpoint
    {
        public int rpReward;
    }
}
