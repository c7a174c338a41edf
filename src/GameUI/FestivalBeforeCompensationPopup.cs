using Game.Core;
using Game.Inbox;

namespace GameUI
{
    /// <summary>
    /// Tells that a finished festival's leftover currency is exchanged; OK fetches the exchange and
    /// shows it in FestivalCompensationPopup, whose closing removes the inbox entry.
    /// </summary>
    public class FestivalBeforeCompensationPopup : FestivalInfoPopup<FestivalPopupBeforeCompensationNotification>
    {
        protected override string AnalyticsTag
        {
            get { return "before_compensation"; }
        }

        public override void OnShow()
        {
            base.OnShow();
            SetupLogo();
            ShowInfoButton();
        }

        public override void OnOKButtonClick()
        {
            var model = Model;
            MenuContext.CompensationService.FetchFestivalCompensation(model.FestivalId, model.HistoryId)
                .Done(history => FestivalCompensationPopup.Create(history.items, model.CurrencyValue, model.Id));
            base.OnOKButtonClick();
        }
    }
}
