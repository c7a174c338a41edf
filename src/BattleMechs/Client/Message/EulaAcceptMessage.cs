namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Error reply asking the player to accept the licence at EulaUrl first.
    /// </summary>
    public class EulaAcceptMessage : ErrorMessage
    {
        public string EulaUrl;
    }
}
