/*
 * Shows a chosen country as a flag sprite and short name, and lets the player change it through
 * SelectCountryPopup when the optional button is wired. The current choice is kept as a string and
 * looked up in the FlagIconCollection on every read. A choice made in the popup is applied through
 * SetCountry before OnCountrySelected is raised.
 */
using System;
using GameUI;
using MVCS.View;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UI_2._0.Specials.Clan;
using UnityEngine;
using UnityEngine.UI;

namespace ClanUtils
{
    public class SelectCountryWidget : Widget
    {
        [SerializeField] private FlagIconCollection _flagIconCollection;
        [SerializeField] private Text _countryShortname;
        [SerializeField] private Image _flag;
        [SerializeField] private SelectCountryPopup.CountrySelectionMode _mode;
        
        [Header("Optional")]
        [Space(5)] 
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _selectedMode;
        [SerializeField] private GameObject _unselectedMode;

        /// <summary>
        /// Last value given to SetCountry; SelectedCountry resolves it through the flag collection
        /// each time it is read.
        /// </summary>
        private string _country;
        public event Action<string> OnCountrySelected;

        public string SelectedCountryName => SelectedCountry != null ? SelectedCountry.Name : null;
        /// <summary>
        /// Null only when an unselected-state object is assigned and no country is set; without
        /// that object, even an empty value is passed to the collection for lookup.
        /// </summary>
        private FlagIconInfo SelectedCountry =>
            _unselectedMode != null && _country.IsNullOrEmpty() ? 
                null : 
                ResolveCountryname(_country);

        private void Awake()
        {
            SetRoot();
            // Re-applies the current selection through SetCountry so that the selected and
            // unselected objects, the text and the flag match it on start.
            SetCountry(ResolveCountryname(SelectedCountryName).Name);
            
            if (_button != null)
            {                
                _button.onClick.MapListener(OnClick)
                    .DisposeWith(this);
            }
        }

        /// <summary>
        /// Uses _button without a null check, so call it only on widgets whose optional button is
        /// assigned.
        /// </summary>
        public void DisableButton()
        {
            _button.interactable = false;
            _button.GetComponent<Image>().enabled = false;
        }
        
        public void EnableButton()
        {
            _button.interactable = true;
            _button.GetComponent<Image>().enabled = true;
        }

        public void SetCountry(string country)
        {
            var hasCountry = !country.IsNullOrEmpty();
            
            _selectedMode.TrySetActive(hasCountry);
            _unselectedMode.TrySetActive(!hasCountry);
            
            // Stored before the branch below because SelectedCountry reads _country.
            _country = country;
            // The flag stays visible when no country is set. Its sprite and the short name are
            // replaced only when a country is set, so otherwise they keep their earlier values.
            _flag.enabled = true;

            if (hasCountry)
            {
                _countryShortname.TrySetText(SelectedCountry.ShortName);
                _flag.sprite = _flagIconCollection.GetSpriteOrDefault(SelectedCountry.Name);
            }
        }

        private FlagIconInfo ResolveCountryname(string country)
        {
            return _flagIconCollection.GetIconInfo(country);
        }

        private void OnCountrySelectionFinished(string country)
        {
            SetCountry(country);
            // Raised after SetCountry, so subscribers already see the new SelectedCountryName.
            OnCountrySelected.SafeInvoke(country);
        }
        
        public void OnClick()
        {
            // The popup receives the current name as its starting choice and calls back into
            // OnCountrySelectionFinished.
            SelectCountryPopup
                .Create()
                .Init(_mode,  SelectedCountryName, OnCountrySelectionFinished);
        }
    }
}
