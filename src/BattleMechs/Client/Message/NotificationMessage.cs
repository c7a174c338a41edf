/*
 * A notification with type, trigger and term strings, linked offer ids, a hidden flag and
 * validFrom and validTo bounds as longs.
 */
namespace BattleMechs.Client.Message
{
    public class NotificationMessage
    {
        public bool hidden;
        public Collection<string> offerIds;
        public string term;
        public string trigger;
        public string type;
        public long validFrom;
        public long validTo;
    }
}
