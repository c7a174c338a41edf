/*
 * Base for festival popups: a subclass receives its notification through SetModel, and OnShow then
 * resolves the matching happening and festival info that the setup helpers depend on. Subclasses
 * call ShowInfoButton, SetupLogo and RemoveFromInbox after base.OnShow, because those helpers read
 * the two lookups made there. Close waits for the exit animation when a controller is assigned.
 * The info button opens the links chosen by ShowInfoButton, preferring festival settings over
 * happening settings.
 */
using Game.Core;
using Game.Inbox;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Utils;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UnityEngine;

namespace GameUI
{
    public abstract class FestivalInfoPopup<T> : Window, IFestivalInfoPopup
        where T : FestivalPopupNotification
    {
        [SerializeField]
        private ChangeIconById _logo;

        [SerializeField]
        private SocialButton _socialButton;

        [SerializeField]
        private GameObject _bannerContainer;

        [Header("Animation")]
        [SerializeField]
        private AnimationStateController _animationController;

        protected FestivalInfo _festivalInfo;

        private IHappening _happeningInfo;
        
        /// <summary>
        /// Set only by ShowInfoButton; until then the info button click does nothing.
        /// </summary>
        private BattleMechs.Client.Message.ExternalLinks _links;

        protected bool HasHappening
        {
            // True only when a happening was found for the model's transition type and it reports
            // itself active.
            get { return _happeningInfo != null && _happeningInfo.IsActive(); }
        }

        protected abstract string AnalyticsTag { get; }

        public T Model { get; private set; }

        protected const string GoButtonTextKey = "events/general/to_event";

        protected const string OkButtonTextKey = "OK";

        public void SetModel(FestivalPopupNotification model)
        {
            // The as-cast leaves Model null when the notification is not of this popup's type T.
            Model = model as T;
        }

        public override void OnShow()
        {
            base.OnShow();
            UISoundsController.instance.PlaySound(UISounds.PromoPopupShow);
            // Both lookups run on every show, so data is refreshed each time the popup opens.
            _happeningInfo = MenuContext.Happenings.GetHappeningByPreset<IHappening>(Model.TransitionType);
            _festivalInfo = MenuContext.Happenings.GetFestivalInfoById(Model.FestivalId);
            // Show analytics are sent only when festival info and its link settings both exist.
            if (_festivalInfo != null &&
                _festivalInfo.Settings.Links != null)
            {
                AnalyticsUtils.TrackFestivalAnnouncementPopupShow(AnalyticsTag, _festivalInfo.Settings.Links.analyticsKey);
            }
        }

        public override void Close()
        {
            if (_animationController == null)
            {
                base.Close();
                return;
            }

            // base.Close is deferred until the exit state's callback runs, so the window stays
            // open while the exit animation plays.
            _animationController.TriggerExitState(() => base.Close());
        }

        public void OnInfoButtonClick()
        {
            if (_links == null) return;
            AnalyticsUtils.TrackFestivalSocialClick(AnalyticsTag, _links.analyticsKey, _links.styleKey);
            Application.OpenURL(_links.link);
        }

        public virtual void OnOpenButtonClick()
        {
            if (_happeningInfo != null)
            {
                // The popup closes whether or not a happening exists.
                _happeningInfo.May(MenuContext.OpenHappeningViewSignal.Dispatch);
            }
            Close();
        }

        protected void RemoveFromInbox()
        {
            // Removal needs both a model and its notification; otherwise nothing is removed.
            if (Model != null && Model.Notification != null)
            {
                MenuContext.FestivalPopupsNotificationService.RemoveReadInbox(Model.Id);
            }
        }

        protected void ShowInfoButton()
        {
            if (_festivalInfo != null)
            {
                _links = _festivalInfo.Settings.Links;
            }
            else if (_happeningInfo != null)
            {
                _links = _happeningInfo.Settings.LinkSettings;
            }
            else
            {
                return;
            }
            _socialButton.Setup(_links);
        }

        protected void SetupLogo()
        {
            if (_festivalInfo == null || _logo == null)
            {
                // Without festival info or a logo the banner is hidden; otherwise it is visible
                // only if the icon change reports success.
                _bannerContainer.TrySetActive(false);
                return;
            }

            var result = ChangeIconById.Change(_festivalInfo.Settings.BannerId, _logo.gameObject);
            _bannerContainer.TrySetActive(result);
        }
    }
}
