/*
 * Wraps client configuration, which holds only the localization section.
 */
namespace BattleMechs.Client.Message.Config
{
    public class ConfigurationMessage
    {
        public LocalizationConfigMessage Localization;
    }
}
