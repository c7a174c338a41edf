/*
 * Drives a menu screen that shows the player's name, ID and country, the sound, music and
 * target-lock toggles, the Facebook and platform social link state, and support, terms and quit
 * actions. OnShowActions subscribes to mail and events, then fills every widget from Player, the
 * audio controllers and the Facebook service. OnHideActions releases the pending request holders
 * and removes those subscriptions, so the two must stay paired. Async Facebook and country
 * callbacks, and the MailReceived overloads, redraw through shared Setup helpers that read
 * FB.IsLoggedIn on each call rather than caching it.
 */
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using ClanUtils;
using Facebook.Unity;
using Game.Core;
using Game.Localization;
using Game.Mail;
using static GCManager;
using Photon;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// Receives the three mail types only while shown, because the subscriptions are made in
    /// OnShowActions and dropped in OnHideActions.
    /// </summary>
    public class MenuScreenPart : BaseUIScreenPart,
        IMailSubscriber<SocialAuthenticateSuccessMessage>,
        IMailSubscriber<FacebookLinkChangedMailMessage>,
        IMailSubscriber<SocialLogOutSuccessMessage>
    {
        [SerializeField] Text _nameText;
        [SerializeField] Text _idText;

        [SerializeField] Text _facebookStatus;
        [SerializeField] Text _facebookProfileName;
        [SerializeField] Text _facebookButtonText;
        [SerializeField] GameObject _facebookLoginButton;

        [SerializeField] GameObject _socialNetworkButton;

        [SerializeField] Button _referralButton;
        [SerializeField] GameObject _referralBadge;
        [SerializeField] Text _referralBadgeText;

        [SerializeField] GameObject _gcConnectedBlock;
        [SerializeField] GameObject _gcDisconnectedBlock;

        [SerializeField] GameObject _soundOnIcon;
        [SerializeField] GameObject _soundOffIcon;
        [SerializeField] GameObject _musicOnIcon;
        [SerializeField] GameObject _musicOffIcon;
        [SerializeField] GameObject _lockTargetOnIcon;
        [SerializeField] GameObject _lockTargetOffIcon;

        [SerializeField] GameObject _lockTargetSetting;

        [SerializeField] Toggle _soundToggle;
        [SerializeField] Toggle _musicToggle;
        [SerializeField] Toggle _lockTargetToggle;

        [SerializeField] GameObject _quitButton;
        [SerializeField] GameObject _settingsButton;
        [SerializeField] GameObject _termsButton;
        [SerializeField] Text _supportButtonText;
        [SerializeField] string _defaultTermsUrl;

        [SerializeField] SelectCountryWidget _playerCountry;

        /// <summary>
        /// Holder returned by the support FAQ request and released on hide.
        /// </summary>
        private Holder _supportMetaLoadingHolder; 
        /// <summary>
        /// Holder for an in-flight Facebook logout; the logout callback checks it before touching
        /// any widget.
        /// </summary>
        private Holder _fbLogoutHolder;

        private const string SupportDefaultButtonKey = "Submit bug";
        private const string SupportHelpshiftButtonKey = "hangar/menu/helpsupport_button";

        /// <summary>
        /// Every subscription made here has a matching removal in OnHideActions; adding one here
        /// without removing it there would keep this screen receiving messages and events after it
        /// is hidden.
        /// </summary>
        protected override void OnShowActions() {
            base.OnShowActions();

            MailMessenger.Subscribe<FacebookLinkChangedMailMessage>(this);
            MailMessenger.Subscribe<SocialAuthenticateSuccessMessage>(this);
            MailMessenger.Subscribe<SocialLogOutSuccessMessage>(this);

            Player.playerNameChangedEvent += SetPlayerName;
            _playerCountry.OnCountrySelected += SetPlayerCountry;

            SetPlayerName();
            SetPlayerCountry();
            // With no battle tag, the whole ID label is hidden instead of showing the localized
            // prefix alone.
            if (!string.IsNullOrEmpty(Player.battleTag)) {
                _idText.text = Game.Localization.Localization.GetText(_yourIdTag, false) + " " + Player.battleTag;
            } else {
                _idText.gameObject.SetActive(false);
            }

            // The current sound setting is captured and sound is muted while the lock-target and
            // music toggles are assigned, since setting a Unity Toggle's isOn raises its
            // value-changed event when the value differs. The captured state is then restored
            // before the sound toggle is read, so that toggle shows the original setting and not
            // the temporary mute.
            var isSound = UISoundsController.instance.isSoundEnabled;
            UISoundsController.instance.MuteSound(true);

            _lockTargetSetting.SetActive(Player.IsTargetLockingEditable);
            _lockTargetToggle.isOn = Player.TargetLocking;

            _musicToggle.isOn = MusicController.instance.isMusicEnabled;

            UISoundsController.instance.MuteSound(!isSound);

            _soundToggle.isOn = UISoundsController.instance.isSoundEnabled;
            // Both blocks come from the same authenticated flag, so only one of them is visible;
            // the MailReceived handlers flip them later.
            _gcConnectedBlock.SetActive(Social.localUser.authenticated);
            _gcDisconnectedBlock.SetActive(!Social.localUser.authenticated);

            SetupSocialButton();
            SetupReferralButton();

            // The name is fetched only when logged in with no cached name; otherwise the cached
            // value, possibly empty, is shown. When not logged in, SetupSocialName hides the label
            // whatever it receives.
            if (FB.IsLoggedIn && string.IsNullOrEmpty(MenuContext.FacebookService.FacebookName)) {
                _facebookNameHolder = MenuContext.FacebookService.LoadMyName(SetupSocialName, null);
            }
            else {
                SetupSocialName(MenuContext.FacebookService.FacebookName);
            }

            MenuContext.FacebookService.AdditionalCheckLinking();
            
            SetupSupportButtonText();
            // The settings button is hidden on every show.
            _settingsButton.SetActive(false);
        }

        protected override void OnHideActions() {
            // Releasing the holders is what makes the logout callback's holder check fail, so that
            // callback stops touching widgets once the screen is hidden.
            Holder.SafeRelease(ref _facebookLoginHolder);
            Holder.SafeRelease(ref _facebookNameHolder);
            Holder.SafeRelease(ref _fbLogoutHolder);
            _supportMetaLoadingHolder.SafeRelease();

            MailMessenger.Unsubscribe<FacebookLinkChangedMailMessage>(this);
            MailMessenger.Unsubscribe<SocialAuthenticateSuccessMessage>(this);
            MailMessenger.Unsubscribe<SocialLogOutSuccessMessage>(this);

            Player.playerNameChangedEvent -= SetPlayerName;
            _playerCountry.OnCountrySelected -= SetPlayerCountry;

            base.OnHideActions();
        }

        private void SetPlayerCountry(string country) {
            // The local CountryFlag changes only on success, and it takes the widget's selected
            // name at that moment rather than the argument.
            RestApiClient.PlayerResource.SetCountry(country, OnSuccessCountrySetup, OnFailedCountrySetup);
        }

        private void OnSuccessCountrySetup() {
            Player.ServerPlayerData.CountryFlag = _playerCountry.SelectedCountryName;
        }

        private void OnFailedCountrySetup(int status, ResponseError code, ErrorMessage message) {
            // Do nothing
        }

        public void MailReceived(SocialAuthenticateSuccessMessage message) {
            _gcConnectedBlock.SetActive(true);
            _gcDisconnectedBlock.SetActive(false);
        }

        public void MailReceived(SocialLogOutSuccessMessage message) {
            _gcConnectedBlock.SetActive(false);
            _gcDisconnectedBlock.SetActive(true);
        }

        public void MailReceived(FacebookLinkChangedMailMessage message) {
            // The name and button are reset only on unlink. The referral button is refreshed in
            // either case, because it depends on the login state.
            if (!message.IsLinked) {
                SetupSocialName(string.Empty);
                SetupSocialButton();
            }

            SetupReferralButton();
        }

        /// <summary>
        /// If the sound controller instance is missing, neither the mute state nor the icons
        /// change.
        /// </summary>
        public void ChangeSound(bool state) {
            if (UISoundsController.instance != null) {
                UISoundsController.instance.MuteSound(!state);
                _soundOnIcon.SetActive(state);
                _soundOffIcon.SetActive(!state);
            }
        }

        public void ChangeMusic(bool state) {
            if (MusicController.instance != null) {
                MusicController.instance.MuteMusic(!state);
                _musicOnIcon.SetActive(state);
                _musicOffIcon.SetActive(!state);
            }
        }

        /// <summary>
        /// Unlike the sound and music handlers, this one has no null guard and writes the setting
        /// straight to Player.
        /// </summary>
        public void ChangeLockTarget(bool state) {
            Player.TargetLocking = state;
            _lockTargetOnIcon.SetActive(state);
            _lockTargetOffIcon.SetActive(!state);
        }

        /// <summary>
        /// When already authenticated, a confirmation popup must be accepted before LogOut runs;
        /// otherwise authentication starts.
        /// </summary>
        public void ClickConnectGameNetworkGPGS() {
            if (MenuContext.GCManager.IsSocialAuthenticated()) {
                UniversalPopup.CreateConfirmation(
                    string.Empty,
                    Localization.GetText(_areYouSureTag, false),
                    () => { MenuContext.GCManager.LogOut(); },
                    null,
                    string.Empty,
                    string.Empty,
                    ButtonDecisionColor.Good);
            }
            else {
                MenuContext.GCManager.Authenticate(true);
            }
        }

        /// <summary>
        /// This uses the same authentication check, but an authenticated player gets the
        /// achievements UI instead of a logout prompt.
        /// </summary>
        public void ClickConnectGameNetworkGC() {
            var result = MenuContext.GCManager.IsSocialAuthenticated();
            if (result) {
                ClickAchievements();
            }
            else {
                MenuContext.GCManager.Authenticate(true);
            }
        }

        public void ClickAchievements() {
            if (MenuContext.GCManager.IsSocialAuthenticated()) {
                Social.ShowAchievementsUI();
            }
        }

        public void ClickReferrals() {
            UIScreen.Show(ScreensManager.Screens.Referrals, (Dictionary<string, string>)null);
        }

        public void ClickFacebook() {
            // On logout success the name, button and referral button are redrawn; on failure the
            // holder is only released.
            if (FB.IsLoggedIn) {
                _fbLogoutHolder = MenuContext.FacebookService.LogoutFacebook(() => {
                    // After OnHideActions has released the holder, this check fails and the
                    // callback returns early.
                    if (!Holder.SafeCheck(_fbLogoutHolder)) {
                        return;
                    }

                    Holder.SafeRelease(ref _fbLogoutHolder);
                    SetupSocialName(string.Empty);
                    SetupSocialButton();
                    SetupReferralButton();
                }, () => { Holder.SafeRelease(ref _fbLogoutHolder); }, false);
            }
            else {
                // The friends permission is requested before login starts. On success the button
                // and referral button redraw and the profile name loads into its holder; on
                // failure an error popup appears.
                MenuContext.FacebookService.RequireFriendsPermission();
                _facebookLoginHolder = MenuContext.FacebookService.LoginFacebook(() => {
                    SetupSocialButton();
                    SetupReferralButton();
                    _facebookNameHolder = MenuContext.FacebookService.LoadMyName(SetupSocialName, () => { });
                }, FailedConnectToFacebook, null);
            }
        }

        public void ClickName() {
            ChangeNicknamePopup.Create();
        }

        public void ClickAbout() {
            AboutPopup.Create();
        }

        public void ClickSupport() {
            // When the support service is available, a loading splash stays up until the FAQ
            // metadata load finishes and calls HideLoadingSplash; otherwise a web support page
            // opens.
            if (HelpshiftService.IsAvailable()) {
                MenuContext.CoreGameUI.ShowLoadingSplash(true);
                _supportMetaLoadingHolder = MenuContext.HelpshiftService.LoadMetaAndShowFaq(
                    MenuContext.CoreGameUI.HideLoadingSplash, null);
            }
            else {
                Application.OpenURL("https://support.example/a/game/?p=web");
            }
        }

        public void ClickTerms() {
            string playerTerms = Player.TermsUrl;
            // A null or empty Player.TermsUrl falls back to the serialized default, so "" opens
            // _defaultTermsUrl.
            string url = string.IsNullOrEmpty(playerTerms) ? _defaultTermsUrl : playerTerms;
            Application.OpenURL(url);
        }

        public void ClickSettings() {
            ScreenPreferencesPopup.Create();
        }

        private void SetupSupportButtonText() {
            // The label key follows the same availability check as ClickSupport, so the label
            // matches what the click will do.
            string key = HelpshiftService.IsAvailable() ? SupportHelpshiftButtonKey : SupportDefaultButtonKey;
            _supportButtonText.text = Localization.GetText(key, true);
        }

        public void ClickCopyToClipboard() {
            UIUtils.CopyIDToClipboard(Player.battleTag);
        }

        public void ClickQuitGame() {
            // Application.Quit is handed to the quit popup as a callback instead of being called
            // here.
            MenuContext.CoreGameUI.ShowQuitApplicationPopup(Application.Quit, null);
        }

        private void FailedConnectToFacebook() {
            ErrorPopup.Create((System.Action)null,
                string.Empty,
                Game.Localization.Localization.GetText(_facebookFailedLinkingTag, false),
                Game.Localization.Localization.GetText("OK", true),
                true);
        }

        /// <summary>
        /// Call this after any change in login state to keep the status text and the button label
        /// in step with it.
        /// </summary>
        private void SetupSocialButton() {
            if (FB.IsLoggedIn) {
                _facebookStatus.text = Game.Localization.Localization.GetText(_facebookLinkedTag, false);
                _facebookButtonText.text = Game.Localization.Localization.GetText(_disconnectTag, true);
            }
            else {
                _facebookStatus.text = Game.Localization.Localization.GetText(_facebookNotLinkedTag, false);
                _facebookButtonText.text = Game.Localization.Localization.GetText(_connectFbTag, true);
            }
        }

        private void SetupReferralButton() {
            // For example, a player who is logged in while DreamSquadIsEnabled is false still has
            // the button hidden.
            _referralButton.gameObject.SetActive(FB.IsLoggedIn && Player.DreamSquadIsEnabled);
        }

        /// <summary>
        /// When not logged in, the name argument is ignored; the unlink paths pass an empty string.
        /// </summary>
        private void SetupSocialName(string name) {
            if (FB.IsLoggedIn) {
                _facebookProfileName.gameObject.SetActive(true);
                _facebookProfileName.text = name;
            }
            else {
                _facebookProfileName.gameObject.SetActive(false);
            }
        }

        private void SetPlayerName() {
            _nameText.text = Player.name;
        }

        /// <summary>
        /// This display overload pushes the stored server flag into the widget; the string
        /// overload, fired by OnCountrySelected, is the save path.
        /// </summary>
        private void SetPlayerCountry() {
            _playerCountry.SetCountry(Player.ServerPlayerData.CountryFlag);
        }

        public void OnBackButtonClick() {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
        }

        #region Tags

        private const string _connectFbTag = "hangar/menu/button_link_fb";
        private const string _disconnectTag = "hangar/menu/button_unlink_fb";
        private const string _facebookLinkedTag = "hangar/menu/fb_linked";
        private const string _facebookNotLinkedTag = "hangar/menu/fb_not_linked";
        private const string _facebookFailedLinkingTag = "error/fb_link_failed";
        private const string _yourIdTag = "clan/your_id_field";
        private const string _areYouSureTag = "AreYouSure";
        /// <summary>
        /// Holders for the Facebook name and login requests, both released in OnHideActions.
        /// </summary>
        private Holder _facebookNameHolder;
        private Holder _facebookLoginHolder;

        #endregion
    }
}
