namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Store the client was built for.
    /// </summary>
    public enum Store
    {
        VK,
        facebook
    }
}
