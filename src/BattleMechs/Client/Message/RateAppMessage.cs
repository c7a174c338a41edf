/*
 * App rating prompt: an id, text and a Collection of rate strings.
 */
namespace BattleMechs.Client.Message
{
    public class RateAppMessage
    {
        public string id;
        public Collection<string> rates;
        public string text;
    }
}
