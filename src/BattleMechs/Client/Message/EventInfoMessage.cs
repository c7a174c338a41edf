namespace BattleMechs.Client.Message
{
    /// <summary>
    /// The event an EVENT_FINISHED inbox message tells of.
    /// </summary>
    public class EventInfoMessage
    {
    }
}
