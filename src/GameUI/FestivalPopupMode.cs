namespace GameUI
{
    /// <summary>
    /// Which festival popup an inbox record asks for.
    /// </summary>
    public enum FestivalPopupMode
    {
        None,
        Beginner,
        Announcement,
        Start,
        AboutToFinish,
        Finish,
        FestivalCompensationReady,
        FestivalCompensationDelayed
    }
}
