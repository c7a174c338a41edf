namespace View.Eula
{
    /// <summary>
    /// What the player did in a licence popup: accepted it, or asked to read its text.
    /// </summary>
    public enum EulaUserAction
    {
        Accept,
        RequestContents
    }
}
