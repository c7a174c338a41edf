/*
 * Popup for editing the clan slogan. When editing ends, the text is normalized and validated with
 * the clan controller, and the OK button shows loading until an answer arrives. An offensive
 * result disables OK, and an OK result enables it. If the validation request itself fails, the
 * popup marks a retry: the next OK click validates again and submits only after that validation
 * passes. Submitting writes the slogan into the ChangeClanPropertiesCommand given to Create and
 * sends it through the clan instance, but only when the player's role ranks above Member.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;


namespace GameUI
{
    public class EditClanSloganPopup : Window
    {
        public BaseButtonsForPopup buttons;
        [SerializeField]
        private Text _captionText;
        [SerializeField]
        private MultilineInputField _inputText;

        /// <summary>
        /// Set only when a validation request fails; cleared by the next validation answer.
        /// </summary>
        private bool _retryValidation;
        /// <summary>
        /// Kept so that validation can switch its loading indicator and interactable state.
        /// </summary>
        private ButtonForPopup _okButton;
        private ChangeClanPropertiesCommand _clanProperties;

        private Holder _validationHolder;
        private Holder _changeHolder;

        private const string _captionTag = "clan/edit_motto_header";
        private const string _closeTag = "Cancel";
        private const string _okTag = "clan/button_change_motto";
        private const string _alarmTag = "ChangeClanSloganAlarm";

        private const string _failedValidation = "clan/error_name_interrupted";
        private const string _sloganInBlackList = "clan/error_motto_forbidden";

        public static EditClanSloganPopup Create(ChangeClanPropertiesCommand clanProperties)
        {
            var popupObject = UIUtils.InstantinateElement("UI/Popups/EditClanSloganPopup");
            var popup = popupObject.GetComponent<EditClanSloganPopup>();
            popup._clanProperties = clanProperties;   

            return popup;
        }

        public override void Start()
        {
            base.Start();

            _captionText.text = Localization.GetText(_captionTag, true);
            _inputText.SetText(MenuContext.ClanController.MyClanInstance.Slogan);

            buttons.AddButton(new ButtonForPopupParameters() 
            { 
                Text = Localization.GetText(_closeTag, true), 
                OnClick = Close, 
                Sound = UISounds.Cancel 
            });
            _okButton = buttons.AddButton(new ButtonForPopupParameters() 
            { 
                Text = Localization.GetText(_okTag, true), 
                OnClick = OnOKButtonClick, 
                Sound = UISounds.Click 
            });
            // Clears any error or valid mark before the user starts typing.
            _inputText.ShowDefault();

            // Focuses the field and puts the caret after the existing slogan, so typing appends to
            // it.
            _inputText.InputText.ActivateInputField();
            _inputText.InputText.Select();
            _inputText.InputText.MoveTextEnd(false);
        }

        public override void OnHide()
        {
            // Releases any validation or change request this popup still holds.
            Holder.SafeRelease(ref _validationHolder);
            Holder.SafeRelease(ref _changeHolder);
            base.OnHide();
        }

        public void OnValueChanged()
        {
            _inputText.ShowDefault();
        }

        public void OnEndEdit()
        {
            _okButton.ShowLoading();
            _inputText.ShowDefault();

            // The ToSigleSpace result is written back into the field, so the user sees the
            // normalized text. Input made only of whitespace is then treated as empty.
            _inputText.SetText(UIUtils.ToSigleSpace(_inputText.GetText()));
            var newSlogan = _inputText.GetText();
            if (newSlogan.Trim().Length == 0) newSlogan = string.Empty;

            // An unchanged or empty slogan needs no server check. A locally built OK response goes
            // through the same handler, which re-enables OK.
            if (newSlogan.Equals(MenuContext.ClanController.MyClanInstance.Slogan) || string.IsNullOrEmpty(newSlogan))
            {
                OnValidationDone(new ValidateClanPropertiesResponse()
                {
                    SloganValidationResult = ClanValidationResult.OK
                });
            }
            else
            {
                // Only the slogan is validated; the two other properties are passed as null.
                _validationHolder = MenuContext.ClanController.ValidateClanProperties(null, null, newSlogan, OnValidationDone, OnValidationFailed);
            }
        }

        public override void OnOKButtonClick()
        {
            // After a failed request, OK first re-runs validation. Trace: the request fails and
            // the flag is set; the user taps OK and OnEndEdit validates again; on an OK result the
            // handler clears the flag and calls this method, which now submits.
            if (_retryValidation)
            {
                OnEndEdit();
                return;
            }

            base.OnOKButtonClick();

            // The text being submitted gets the same normalization as in OnEndEdit.
            _inputText.SetText(UIUtils.ToSigleSpace(_inputText.GetText()));
            var newSlogan = _inputText.GetText();
            if (newSlogan.Trim().Length == 0) newSlogan = string.Empty;

            // Roles are compared by enum order. For a plain Member nothing is submitted, although
            // the base OK handling above has already run.
            if (MenuContext.ClanController.MyClanInstance.MyRole > ClanRole.Member)
            {
                _clanProperties.NewSlogan = (StringProperty)newSlogan;
    
                _changeHolder = MenuContext.ClanController.MyClanInstance.ChangeClanProperties(_clanProperties, null, null, true);
            }
        }

        private void OnValidationDone(ValidateClanPropertiesResponse response)
        {
            _okButton.HideLoading();

            // Results other than OFFENSIVE and OK only hide the loading indicator and clear the
            // retry flag, leaving OK's interactable state unchanged.
            switch (response.SloganValidationResult)
            {
                case ClanValidationResult.OFFENSIVE:
                    _inputText.ShowError(Localization.GetText(_sloganInBlackList, false));
                    _okButton.button.interactable = false;
                    break;
                case ClanValidationResult.OK:
                    _inputText.ShowValid();
                    _okButton.button.interactable = true;
                    if (_retryValidation)
                    {
                        _retryValidation = false;
                        OnOKButtonClick();
                    }
                    break;
            }

            // Cleared after every answer, including the OK case above, which already cleared it
            // before resubmitting.
            _retryValidation = false;
        }

        private void OnValidationFailed(int code, ResponseError error, ErrorMessage message)
        {
            _okButton.HideLoading();
            // The typed text is kept, and the next OK click validates it again instead of
            // submitting.
            _retryValidation = true;
            _inputText.ShowError(Localization.GetText(_failedValidation, false));
        }
    }
}
