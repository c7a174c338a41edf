using Game.Inbox;

namespace GameUI
{
    /// <summary>
    /// Notice of a festival about to start, with its logo and info link; closing it removes its
    /// inbox entry. It takes any festival notification, so the about-to-finish and finish notices
    /// show as it does.
    /// </summary>
    public class FestivalAnnouncePopup : FestivalInfoPopup<FestivalPopupNotification>
    {
        protected override string AnalyticsTag
        {
            get { return "announce"; }
        }

        public override void OnShow()
        {
            base.OnShow();
            SetupLogo();
            ShowInfoButton();
        }

        public override void Close()
        {
            RemoveFromInbox();
            base.Close();
        }
    }
}
