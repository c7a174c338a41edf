/*
 * Session data: player id, session id and a configuration message.
 */
using BattleMechs.Client.Message.Config;

namespace BattleMechs.Client.Message
{
    public class SessionMessage
    {
        public ConfigurationMessage Configuration;
        public string playerId;
        public string sessionId;
    }
}
