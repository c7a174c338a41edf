namespace BattleMechs.Client.Message
{
    /// <summary>
    /// An upgrade the server finished while the client was away.
    /// </summary>
    public class DoneUpgrade
    {
        public string itemId;
        public UpgradeType type;
    }
}
