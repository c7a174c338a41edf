namespace GameUI
{
    /// <summary>
    /// Notice of a finished festival, shown as the announcement is.
    /// </summary>
    public class FestivalFinishPopup : FestivalAnnouncePopup
    {
        protected override string AnalyticsTag
        {
            get { return "finish"; }
        }
    }
}
