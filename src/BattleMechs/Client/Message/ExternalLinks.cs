/*
 * A link with its analytics key and style key.
 */
namespace BattleMechs.Client.Message
{
    public class ExternalLinks
    {
        public string analyticsKey;
        public string link;
        public string styleKey;
    }
}
