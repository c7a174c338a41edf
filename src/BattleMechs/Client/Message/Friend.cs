/*
 * One friend: player ID, name, level and identity.
 */
namespace BattleMechs.Client.Message
{
    public class Friend
    {
        public Identity identity;
        public int level;
        public string name;
        public string playerId;
    }
}
