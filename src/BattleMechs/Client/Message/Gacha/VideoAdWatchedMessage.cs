namespace BattleMechs.Client.Message.Gacha
{
    public class VideoAdWatchedMessage
    {
        public string Placement;
    }
}
