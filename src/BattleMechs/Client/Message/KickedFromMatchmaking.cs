using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Matchmaking notification: the player was taken out of the matchmaking queue.
    /// </summary>
    [ProtoContract]
    public class KickedFromMatchmaking
    {
    }
}
