/*
 * View for the clan settings popup: it shows clan data and exposes its edit widgets, country
 * selector and hide-in-recommended toggle to a mediator. FillFields copies a clan profile into the
 * labels and toggle. SetButton rebinds the single bottom button, which the mediator uses for leave
 * or disband. The toggle handler only raises OnHideInRecommendedChanged, leaving the listener to
 * read the toggle state itself.
 */
using ClanUtils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameUI {
    public class ClanSettingsPopup : WindowView {
        [UnityEngine.SerializeField]
        private Button _leaveClanButton;
        [UnityEngine.SerializeField] 
        private Text _leaveClanButtonText;
        [UnityEngine.SerializeField] 
        private Text _motoText;
        [UnityEngine.SerializeField] 
        private Text _clanLeaderInfo;

        [UnityEngine.SerializeField] 
        private ClanDetailsWidget _clanDetails;
        [UnityEngine.SerializeField] 
        private SelectCountryWidget _countryWidget;
        [UnityEngine.SerializeField] 
        private Text _minRating;
        [UnityEngine.SerializeField] 
        private ClanDetails.EditClanDetailsWidget _editClanDetails;
        [UnityEngine.SerializeField]
        private ClanDetails.EditClanDetailsWidget _editMotto;
        [UnityEngine.SerializeField]
        private ClanDetails.EditClanDetailsWidget _editMinRating;
        [UnityEngine.SerializeField]
        private ClanDetails.EditClanDetailsWidget _hideInRecommendedClans;

        [UnityEngine.SerializeField]
        private Toggle _hideInRecommendedClansToggle;
        
        public SelectCountryWidget CountryWidget { get { return _countryWidget; } }
        public ClanDetails.EditClanDetailsWidget EditClanDetails { get { return _editClanDetails; } }
        public ClanDetails.EditClanDetailsWidget EditMotto { get { return _editMotto; } }
        public ClanDetails.EditClanDetailsWidget EditMinRating { get { return _editMinRating; } }
        public Toggle HideInRecommendedClansToggle { get { return _hideInRecommendedClansToggle; } }
        public ClanDetails.EditClanDetailsWidget HideInRecommendedClans { get { return _hideInRecommendedClans; } }

        private const string PrefabPath = "UI/Popups/ClanSettingsPopup";
        private const string EmptySloganTag = "clan/clan_motto_empty_field";
        /// <summary>
        /// Carries no value; listeners read HideInRecommendedClansToggle.isOn after it fires.
        /// </summary>
        public Signal OnHideInRecommendedChanged = new Signal();

        /// <summary>
        /// The value argument is ignored, since listeners read the toggle directly.
        /// </summary>
        public void OnHideInRecommendedToggleChanged(bool value) {
            OnHideInRecommendedChanged.Dispatch();
        }

        public static ClanSettingsPopup Create() {
            return UIUtils.InstantinateElement(PrefabPath).GetComponent<ClanSettingsPopup>();
        }

        public void SetButton(string localizationKey, UnityAction onClick) {
            _leaveClanButtonText.text = Game.Localization.Localization.GetText(localizationKey);
            // Removing old listeners first means a second SetButton call, such as after a role
            // change, leaves only the latest action bound.
            _leaveClanButton.onClick.RemoveAllListeners();
            // The mapping is disposed with this view, so the listener does not outlive the popup.
            _leaveClanButton.onClick.MapListener(onClick).DisposeWith(this);
        }
        public void FillFields(ClanProfileWrapper clanData) {
            _clanDetails.SetClanData(clanData);
            _countryWidget.SetCountry(clanData.CountryFlag);
            _minRating.text = clanData.CandidateMinimalRating.ToString();
            // A null or empty slogan shows a localized placeholder instead of a blank line.
            _motoText.text = string.IsNullOrEmpty(clanData.Slogan) ? Game.Localization.Localization.GetText(EmptySloganTag) : clanData.Slogan;
            // For example, abbreviation "ABC" and owner name "Rex" give "[ABC] Rex".
            _clanLeaderInfo.text = string.Format("[{0}] {1}", clanData.Abbreviation, clanData.Owner.Name);
            // The setting is nullable; null is shown as off.
            HideInRecommendedClansToggle.isOn = (clanData.HideAtRecomenndedClans != null) && (bool)clanData.HideAtRecomenndedClans;
        }
    }

}
