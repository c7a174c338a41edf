/*
 * Carries the URL string used for localization configuration.
 */
namespace BattleMechs.Client.Message.Config
{
    public class LocalizationConfigMessage
    {
        public string Url;
    }
}
