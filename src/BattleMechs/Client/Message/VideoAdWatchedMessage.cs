namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Tells the server that a rewarded video was watched for the given item.
    /// </summary>
    public class VideoAdWatchedMessage
    {
        public string id;
        public string Placement;
    }
}
