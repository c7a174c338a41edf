namespace GameUI
{
    /// <summary>
    /// Notice of a festival about to finish, shown as the announcement is.
    /// </summary>
    public class FestivalAboutToFinishPopup : FestivalAnnouncePopup
    {
        protected override string AnalyticsTag
        {
            get { return "about_to_finish"; }
        }
    }
}
