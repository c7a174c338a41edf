/*
 * Holds an array of Identity entries; null until assigned.
 */
namespace BattleMechs.Client.Message
{
    public class IdentityList
    {
        public Identity[] identities;
    }
}
