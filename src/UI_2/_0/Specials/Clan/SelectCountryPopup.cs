/*
 * Country picker popup with three modes: clan country, player country and a filter.
 * SelectCountryPopup holds the state and raises signals, and SelectCountryPopupMediator reacts to
 * them. Init stores the mode, current country and callback, then dispatches OnPopupInited. The
 * mediator hears that only if OnRegister has already mapped its listener. It then sets the texts,
 * picks a default country, moves the selected flag to the top and fills the list. Flag clicks
 * change SelectedCountry and re-mark the list, and OK sends the country, or an empty string when
 * the filter toggle is off.
 */
using System;
using System.Linq;
using Solvovel.App.MVCS.Mediation;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using GameUI;
using JetBrains.Annotations;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;

namespace UI_2._0.Specials.Clan
{
    public class SelectCountryPopup : WindowView
    {
        [SerializeField]
        private FlagIconCollection _flags;
        [HideInInspector]
        public string SelectedCountry;
        [HideInInspector]
        public CountrySelectionMode Mode;
        /// <summary>
        /// Called by the mediator when OK is pressed.
        /// </summary>
        public Action<string> OnCountrySelected;

        private const string PrefabPath = "UI/Popups/SelectCountryPopup";

        public static SelectCountryPopup Create()
        {
            return UIUtils.InstantinateElement(PrefabPath).GetComponent<SelectCountryPopup>();
        }
        
        public enum CountrySelectionMode
        {
            SelectClanCountry,
            SelectPlayerCountry,
            SelectFilter
        }

        public Text PopupTitle => @_.GetComponent<Text>("#title");
        public Text PopupDescription => @_.GetComponent<Text>("#description");
        public Toggle FilterToggle => @_.GetComponent<Toggle>("#filter#toggle");
        public GameObject FilterGameObject => @_.GetGameObject("#filter");
        public CountryListDataGroup ListContainerDataGroup => @_.RequireLinks<CountryListDataGroup>("#dataGroup");
        public GameObject LockedState => @_.GetGameObject("#dataGroup#lockedState");
        public FlagIconCollection Flags { get { return _flags; } }

        /// <summary>
        /// Both signals are listened to by the mediator.
        /// </summary>
        public Signal OkButtonClick = new Signal();
        public Signal OnPopupInited = new Signal();

        public void Init(CountrySelectionMode mode, string currentSelectedCountry, Action<string> onCountrySelected)
        {
            Mode = mode;
            SelectedCountry = currentSelectedCountry;
            OnCountrySelected = onCountrySelected;
            OnPopupInited.Dispatch();
        }

        public override void OnOKButtonClick()
        {
            // The signal fires before the base OK handling runs.
            OkButtonClick.Dispatch();
            base.OnOKButtonClick();
        }
    }

    public class SelectCountryPopupMediator : IMediator
    {
        [Inject]
        private SelectCountryPopup _view;
        /// <summary>
        /// The flags in the order they are shown. SetCountrySelected sets IsSelected on these same
        /// objects.
        /// </summary>
        private FlagIconInfo[] _flagListToRender;
        private const string SelectClanModeTitle = "clan/country_filter_choose_header";
        private const string SelectPlayerModeTitle = "clan/country_player_choose_header";
        private const string FilterModeTitle = "clan/country_filter_header";
        private const string SelectClanModeDescription = "clan/country_filter_choose_text";
        private const string SelectPlayerModeDescription = "clan/country_player_choose_text";
        private const string FilterPlayerModeDescription = "clan/country_filter_text";
        public void OnRegister()
        {
            _view.Flags.OnSelected.MapListener(OnCountrySelected)
                .DisposeWith(_view);
            _view.OnPopupInited.MapListener(OnPopupInited)
                .DisposeWith(_view);
            _view.OkButtonClick.MapListener(OnOkButtonClick)
                .DisposeWith(_view);
            _view.FilterToggle.onValueChanged.AddListener(OnFilterToggleValueChanged);
        }

        public void OnRemove()
        {
            
        }

        void OnFilterToggleValueChanged(bool value)
        {
            // Turning the filter off shows the locked state over the list.
            _view.LockedState.gameObject.SetActive(!value);
        }

        void OnOkButtonClick()
        {
            // Sends the chosen country when the filter toggle is on, otherwise an empty string.
            _view.OnCountrySelected.SafeInvoke(_view.FilterToggle.isOn ? _view.SelectedCountry : string.Empty);
        }

        private void OnPopupInited()
        {
            SetupMode();
            if (_view.SelectedCountry.IsNullOrEmpty())
            {
                // With no current country, the name of the entry GetIconInfo(null) returns is used
                // as the default.
                _view.SelectedCountry = _view.Flags.GetIconInfo(null).Name;
            }
            _flagListToRender = _view.Flags.GetIconList;
            int selectedIndex = SetCountrySelected();
            var flagListToRender = _flagListToRender.ToList();
            // Moves the selected flag to the top. For [A, B, C, D, E] with index 3, inserting
            // gives [D, A, B, C, D, E] and removing index 4 gives [D, A, B, C, E]. Index 0 is
            // already first, and -1 (no match) leaves the order unchanged.
            if (selectedIndex > 0)
            {
                flagListToRender.Insert(0,_flagListToRender[selectedIndex]);
                flagListToRender.RemoveAt(selectedIndex + 1);
            }
            _flagListToRender = flagListToRender.ToArray();
            _view.ListContainerDataGroup.SetData(_flagListToRender);
        }

        private void SetupMode()
        {
            switch (_view.Mode)
            {
                case SelectCountryPopup.CountrySelectionMode.SelectClanCountry:
                    _view.FilterGameObject.gameObject.SetActive(false);
                    _view.PopupTitle.text = Game.Localization.Localization.Localize(SelectClanModeTitle);
                    _view.PopupDescription.text = Game.Localization.Localization.Localize(SelectClanModeDescription);
                    break;
                case SelectCountryPopup.CountrySelectionMode.SelectPlayerCountry:
                    _view.FilterGameObject.gameObject.SetActive(false);
                    _view.PopupTitle.text = Game.Localization.Localization.Localize(SelectPlayerModeTitle);
                    _view.PopupDescription.text = Game.Localization.Localization.Localize(SelectPlayerModeDescription);
                    break;
                case SelectCountryPopup.CountrySelectionMode.SelectFilter:
                    _view.FilterGameObject.gameObject.SetActive(true);
                    _view.PopupTitle.text = Game.Localization.Localization.Localize(FilterModeTitle);
                    _view.PopupDescription.text = Game.Localization.Localization.Localize(FilterPlayerModeDescription);
                    // The filter starts on only when a country is already chosen.
                    _view.FilterToggle.isOn = !_view.SelectedCountry.IsNullOrEmpty();
                    break;
            }
        }

        void OnCountrySelected(string shortName)
        {
            _view.SelectedCountry = shortName;
            SetCountrySelected();
            // The same array is passed again, so later picks redraw the marks without reordering
            // the list.
            _view.ListContainerDataGroup.SetData(_flagListToRender);
        }

        int SetCountrySelected()
        {
            int lookupedIndex = -1;
            for (int i = 0; i < _flagListToRender.Length; i++)
            {
                FlagIconInfo flag = _flagListToRender[i];
                // This assigns, then tests: every flag's IsSelected is rewritten, and only a name
                // that matches is set true. The last match's index is returned, or -1 if none
                // matches.
                if (flag.IsSelected = flag.Name == _view.SelectedCountry)
                {
                    lookupedIndex = i;
                }
            }
            return lookupedIndex;
        }
    }
}
