namespace BattleMechs.Client.Message
{
    /// <summary>
    /// A range of player levels, both ends included.
    /// </summary>
    public class LevelRangeMessage
    {
        public int fromValue;
        public int toValue;
    }
}
