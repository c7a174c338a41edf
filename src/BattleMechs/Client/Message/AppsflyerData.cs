/*
 * Carries a single device ID string in one public field.
 */
namespace BattleMechs.Client.Message
{
    public class AppsflyerData
    {
        public string DeviceId;
    }
}
