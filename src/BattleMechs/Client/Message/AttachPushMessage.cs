/*
 * Registers a push ID together with the client's locale and store strings.
 */
namespace BattleMechs.Client.Message
{
    public class AttachPushMessage
    {
        public string locale;
        public string pushId;
        public string store;
    }
}
