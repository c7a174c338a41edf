/*
 * Advertising registration: AdvCompaignId, an advertising identifier, an AppsFlyer device id and a
 * Store value.
 */
namespace BattleMechs.Client.Message
{
    public class RegisterAdvMessage
    {
        public string AdvCompaignId;
        public string AdvertisingIdentifier;
        public string AppsflyerDeviceId;
        public Store Store;
    }
}
