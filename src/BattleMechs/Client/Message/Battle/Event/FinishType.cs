namespace BattleMechs.Client.Message.Battle.Event
{
    /// <summary>
    /// How a logged battle finished; the loggers of the different modes use their own names.
    /// </summary>
    public enum FinishType
    {
        KILLS,
        SCORES,
        TIMEOUT,
        BYKILLS,
        BYSCORES,
        BYTIME,
        SCORE,
        TIME,
    }
}
