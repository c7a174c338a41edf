/*
 * An id with its parameters given as a Collection of IdWithString pairs.
 */
namespace BattleMechs.Client.Message
{
    public class IdWithParams
    {
        public string id;
        public Collection<IdWithString> parameters;
    }
}
