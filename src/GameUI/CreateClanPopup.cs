/*
 * Popup view with abbreviation and name input fields, a country selector, and Cancel/OK buttons.
 * SetClanProperties lets it be opened with an existing command, as the settings mediator does for
 * editing. Start adds the buttons and keeps OK in sync with field state through ToggleButton, and
 * OnDestroy removes those handlers. OK only raises OnOkButton, and a listener performs the actual
 * submit. Input focus changes are deferred to the end of the frame, and a second change before
 * then cancels the first.
 */
using System.Collections;
using BattleMechs.Client.Api;
using BattleMechs.Client.Api.V1.Clans;
using ClanUtils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Lang = Game.Localization.Localization;

namespace GameUI {
    public class CreateClanPopup : WindowView {
        public Signal OnOkButton = new Signal();

        [SerializeField] 
        private SelectCountryWidget _selectCountry;
        [SerializeField] 
        private ClanPropertiesInputField _clanAbbrField;
        [SerializeField] 
        private ClanPropertiesInputField _clanNameField;
        [SerializeField]
        private Text _captionText;
        [SerializeField]
        private HorizontalButtonsForPopup buttons;

        /// <summary>
        /// Public so callers can adjust it before Start runs; its OnClick is always overwritten in
        /// Start.
        /// </summary>
        public ButtonForPopupParameters OkButtonProperties = new ButtonForPopupParameters {
            Decision = ButtonDecisionColor.Good,
            Sound = UISounds.Click
        };

        private ChangeClanPropertiesCommand _clanProperties;
        private Coroutine _waitToStartAnimation;
        private ButtonForPopup _okButton;
        private Price _submitPrice;
        private const string CreateClanPrefabPath = "UI/Popups/CreateClanPopup";
        private const string CloseTag = "Cancel";
        
        public static CreateClanPopup Create() {
            return UIUtils.InstantinateElement(CreateClanPrefabPath).GetComponent <CreateClanPopup>();
        }

        public ChangeClanPropertiesCommand ClanProperties { get { return _clanProperties; } }
        public SelectCountryWidget SelectCountry { get { return _selectCountry; } }
        public ClanPropertiesInputField ClanAbbrField { get { return _clanAbbrField; } }
        public ClanPropertiesInputField ClanNameField { get { return _clanNameField; } }
        public Text CaptionText { get { return _captionText; } }
        public ButtonForPopup OkButton { get { return _okButton; } }
        
        public void SetClanProperties(ChangeClanPropertiesCommand clanProperties) {
            _clanProperties = clanProperties;
        }

        public override void Start() {
            base.Start();
            
            // Cancel is added first, so it sits before OK in the horizontal row.
            buttons.AddButton(new ButtonForPopupParameters {
                Text = Lang.Localize(CloseTag),
                OnClick = OnCancelButtonClick,
                Sound = UISounds.Cancel
            });
            OkButtonProperties.OnClick = OnOKButtonClick;
            _okButton = buttons.AddButton(OkButtonProperties);
            // Run once here so OK starts in the correct state before any field raises
            // OnStateChanged.
            ToggleButton();
            
            _clanAbbrField.OnStateChanged += ToggleButton;
            _clanNameField.OnStateChanged += ToggleButton;
        }

        public override void OnDestroy() {
            if (_clanAbbrField != null) {
                _clanAbbrField.OnStateChanged -= ToggleButton;
            }

            // Uses Unity's object truth test, which is false for destroyed objects as well as
            // null.
            if (_clanNameField) {
                _clanNameField.OnStateChanged -= ToggleButton;
            }
            base.OnDestroy();
        }

        public override void OnOKButtonClick() {
            OnOkButton.Dispatch();
        }

        private void ToggleButton() {
            // While either field is being validated, OK shows a spinner, and its interactable
            // state is left as it was.
            if (_clanAbbrField.State == ClanPropsFieldState.Validation
                || _clanNameField.State == ClanPropsFieldState.Validation) {
                _okButton.ShowLoading();
            }
            else {
                _okButton.HideLoading();
                // OK stays disabled when neither field was edited. Once either was edited, both
                // must be valid; for example, an edited valid abbreviation with an unchanged valid
                // name enables it.
                if (_clanAbbrField.IsUnchanged() && _clanNameField.IsUnchanged()) {
                    _okButton.button.interactable = false;
                } else {
                    _okButton.button.interactable = _clanAbbrField.IsValid() && _clanNameField.IsValid();
                }
            }
        }

        /// <summary>
        /// The first call starts a wait. A second call before the wait ends stops it and clears the
        /// handle, so the base handler is not reached for that pair.
        /// </summary>
        public override void OnInputFocusChanged() {
            if (_waitToStartAnimation == null) {
                _waitToStartAnimation = StartCoroutine(CheckIfFocused());
            }
            else {
                StopCoroutine(_waitToStartAnimation);
                _waitToStartAnimation = null;
            }
        }

        IEnumerator CheckIfFocused() {
            yield return new WaitForEndOfFrame();
            
            // The handle is cleared before the base call so the next focus change starts a fresh
            // wait instead of cancelling.
            _waitToStartAnimation = null;
            base.OnInputFocusChanged();
        }

    }
}
