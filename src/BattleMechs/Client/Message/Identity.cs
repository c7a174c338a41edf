/*
 * Pairs an identity type with an identity id.
 */
namespace BattleMechs.Client.Message
{
    public class Identity
    {
        public string identityId;
        public string identityType;

        public Identity()
        {
        }

        /// <summary>
        /// Takes the type before the id, the reverse of the field order; both are strings, so
        /// swapped arguments compile silently.
        /// </summary>
        public Identity(string identityType, string identityId)
        {
            this.identityType = identityType;
            this.identityId = identityId;
        }
    }
}
