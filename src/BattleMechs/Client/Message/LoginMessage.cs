namespace BattleMechs.Client.Message
{
    /// <summary>
    /// The sign-in request: who the player is, on which device and store.
    /// </summary>
    public class LoginMessage
    {
        public string authCode;
        public long clientTime;
        public string dateTime;
        public string device;
        public bool EulaChecked;
        public string Gpu;
        public string identityId;
        public string identityType;
        public Collection<string> InstallIds;
        public string locale;
        public string playerId;
        public string pushId;
        public string store;
    }
}
