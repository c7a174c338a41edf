 /*
  * Mediator that connects the clan settings popup to ClanService and ClanController. OnRegister
  * subscribes to clan updates and fills the view at once. It hooks the edit buttons to open the
  * create, slogan and minimum-rating popups, all sharing one ChangeClanPropertiesCommand, and
  * listens for country selection. That command is recreated on every clan update. The
  * hide-in-recommended toggle only writes into the command, which is sent in OnRemove, while a
  * country change is sent immediately behind a loading splash. Leave and disband go through a
  * confirmation and then close the view without waiting for the server. A failed leave shows the
  * cant-leave error popup.
  */
 using BattleMechs.Client.Api;
 using BattleMechs.Client.Api.V1.Clans;
 using BattleMechs.Client.Message;
 using Game.Core;
 using Game.Localization;
 using MVCS.Services.Player;
 using Solvovel.App.MVCS.Mediation;
 using Solvovel.App.Utils.DisposableManagement;
 using Solvovel.App.Utils.Extensions;
 using Scripts.Utils;
 using Zenject;
 using InjectAttribute = Zenject.InjectAttribute;

 namespace GameUI {
    public class ClanSettingsPopupMediator : IMediator {
        [Inject] 
        private ClanSettingsPopup _view;
        [Inject]
        private ClanService _clanService;
      
        /// <summary>
        /// One instance is shared by the child edit popups and by the toggle and country handlers,
        /// so changes from all of them collect in the same command.
        /// </summary>
        private ChangeClanPropertiesCommand _clanProperties;
        private Holder _changeCountryHolder;
        private const string DisbandTag = "clan/button_disband_clan";
        private const string LeaveTag = "clan/button_leave_clan";
        private const string SurelyLeaveClanTag = "clan/confirm_leave_clan";
        private const string SurelyDisbandClanTag = "clan/confirm_disband_clan";
        
        public void OnRegister() {
            // Tying the subscription to the view disposes it when the view goes away.
            _clanService.OnClanUpdated.MapListener(OnMyClanUpdated).DisposeWith(_view);
            // Called directly so the view is filled before the first update event arrives; if the
            // player is not in a clan, the view closes at once.
            OnMyClanUpdated(_clanService.IsClanMember);
            _view.OnHideInRecommendedChanged.MapListener(OnHideInRecommendedChanged).DisposeWith(_view);
            
            _view.EditClanDetails.EditButton.onClick.MapListener(() => {
                CreateClanPopup.Create().SetClanProperties(_clanProperties);
            }).DisposeWith(_view);
            
            _view.EditMotto.EditButton.onClick.MapListener(() => {
                EditClanSloganPopup.Create(_clanProperties);

            }).DisposeWith(_view);
            
            _view.EditMinRating.EditButton.onClick.MapListener(SetMinRating).DisposeWith(_view);
            _view.CountryWidget.OnCountrySelected += OnCountrySelected;
        }

        public void OnRemove() {
            // Sends the collected command on removal only when the hide flag was set during this
            // session; otherwise nothing is sent here.
            if (_clanProperties != null && _clanProperties.HideAtRecommendedClans.IsSpecified) {
                _clanService.GetClanInfo.ChangeClanProperties(_clanProperties);
            }
            _view.CountryWidget.OnCountrySelected -= OnCountrySelected;
            // Releases the holder from the last country change request.
            _changeCountryHolder.SafeRelease();
        }

        private void SetMinRating(){
            if (_clanService.IsClanMember) {
                var clanInstance = _clanService.GetClanInfo;
                // The current minimum rating is passed as the popup's starting value.
                SetMinRatingPopup.Create(_clanProperties, clanInstance.CandidateMinimalRating);
            }
        } 

        /// <summary>
        /// Only records the new value in the command; the server hears of it in OnRemove.
        /// </summary>
        private void OnHideInRecommendedChanged() {
            _clanProperties.HideAtRecommendedClans = _view.HideInRecommendedClansToggle.isOn;
        }

        private void OnMyClanUpdated(bool isCLanMember) {
            if (isCLanMember) {
                // A fresh command per update discards any fields collected before the update.
                _clanProperties = new ChangeClanPropertiesCommand();
                var myRole = _clanService.GetClanInfo.MyRole;
                _view.EditClanDetails.CheckRole(myRole);
                _view.EditMinRating.CheckRole(myRole);
                _view.EditMotto.CheckRole(myRole);
                _view.HideInRecommendedClans.CheckRole(myRole);

                // Members and officers get a disabled country selector and a leave button. The
                // owner gets an enabled selector and a disband button. Any other role leaves both
                // as they were.
                switch (myRole) {
                    case ClanRole.Member:
                        _view.CountryWidget.DisableButton();
                        _view.SetButton(LeaveTag, OnLeaveClanClick);
                        break;
                    case ClanRole.Officer:
                        _view.CountryWidget.DisableButton();
                        _view.SetButton(LeaveTag, OnLeaveClanClick);
                        break;
                    case ClanRole.Owner:
                        _view.CountryWidget.EnableButton();
                        _view.SetButton(DisbandTag, OnRemoveClanClick);
                        break;
                }
                // Fields are filled from ClanController's clan instance, while the role came from
                // ClanService.
                _view.FillFields(new ClanProfileWrapper(MenuContext.ClanController.MyClanInstance));
            } else {
                _view.Close();
            }
        }

        private void OnCountrySelected(string newCountry) {
            // The splash is shown before the request, and both the success and failure callbacks
            // hide it.
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            // The country is written into the shared command, so a later send in OnRemove carries
            // it as well.
            _clanProperties.CountryFlag = newCountry;
            _changeCountryHolder = MenuContext.ClanController.MyClanInstance.ChangeClanProperties(_clanProperties, OnCountryChanged, OnCountryChangeFailed);
        }
        private void OnCountryChanged() {
            MenuContext.CoreGameUI.HideLoadingSplash();
        }
        private void OnCountryChangeFailed(int status, ResponseError code, ErrorMessage message) {
            // On failure, the selector goes back to the clan's current country from ClanService.
            _view.CountryWidget.SetCountry(_clanService.GetClanInfo.CountryFlag);
            MenuContext.CoreGameUI.HideLoadingSplash();
        }
        
        private void OnLeaveClanClick() {
            UniversalPopup.CreateConfirmation(string.Empty, Localization.GetText(SurelyLeaveClanTag, false), OnLeaveConfirmed);
        }

        private void OnLeaveConfirmed() {
            // The view closes right away, so an error callback may arrive after it is gone and
            // shows as a standalone popup.
            MenuContext.ClanController.LeaveClan(LeaveClanErrorCallback);
            _view.Close();
        }

        private void LeaveClanErrorCallback(int status, ResponseError code, ErrorMessage message) {
            ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_cant_leave, code + "");
        }
        
        private void OnRemoveClanClick() {
            // A custom dialog rather than CreateConfirmation, so the confirm button can carry the
            // disband label and Good color next to the default Cancel.
            var popup = new UniversalPopupParameters {
                HideButton = true,
                MainText = Localization.GetText(SurelyDisbandClanTag, false),

                DialogType = UniversalPopupParameters.PopupType.Dialog,
                Buttons = new [] {
                    UniversalPopup.DefaultCancelButton,
                    new ButtonForPopupParameters {
                        Text = Localization.GetText(DisbandTag),
                        Decision = ButtonDecisionColor.Good,
                        OnClick = OnRemoveClanConfirmed
                    }
                }
            };
            UniversalPopup.Create(popup);
        }

        private void OnRemoveClanConfirmed() {
            MenuContext.ClanController.RemoveClan(OnRemoveClanFailed);
            _view.Close();
        }

        private void OnRemoveClanFailed(int status, ResponseError code, ErrorMessage message) {
            ClanErrorPopup.Create(ClanErrorPopup.ClansErrors.error_unknown, code + "");
        }
    }
}
