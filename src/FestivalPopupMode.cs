/// <summary>
/// Which festival popup a festival inbox record asks for.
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
