/*
 * Toggle row for choosing a duel map, where a null or empty map name stands for a random map.
 * Create instantiates the shared preferences row prefab, joins the toggle group, sets the initial
 * selection and label, and then stores the callback. Each toggle change swaps the indicator icon
 * and reports the map name and its selected state to the callback.
 */
namespace GameUI
{
    using Game.Core;
    using Scripts.Utils;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class DuelMapListElement : MonoBehaviour
    {
        private const string RandomMapLocKey = "duel/duelwindow_randommap";
        private const string MapLocKeyPattern = "map/{0}_name";

        [SerializeField]
        private Toggle _toggle;
        [SerializeField]
        private Text _nameLabel;
        [SerializeField]
        private ChangeIconById _indicator;

        private Action<string, bool> _onValueChanged;
        private string _mapName;


        public static DuelMapListElement Create(string mapName, bool isSelected, ToggleGroup group, Action<string, bool> onValueChanged)
        {
            DuelMapListElement element = UIUtils.InstantinateElement("UI/ListElements/ChangeDuelPreferencesListElement").GetComponent<DuelMapListElement>();
            element.SetMapInfo(mapName, group, isSelected);
            element._onValueChanged = onValueChanged;
            return element;
        }

        private void OnDestroy()
        {
            _onValueChanged = null;
        }

        public void OnToogleValueChanged(bool state)
        {
            var isSelected = _toggle.isOn;
            ChangeIconById.Change((isSelected) ? "enabled" : "disabled", _indicator.gameObject);
            _onValueChanged.SafeInvoke(_mapName, isSelected);
        }

        private void SetMapInfo(string mapName, ToggleGroup group, bool isSelected)
        {
            _toggle.group = group;
            _mapName = mapName;
            // The selection is set before _onValueChanged is assigned in Create.
            _toggle.isOn = isSelected;
            if (!string.IsNullOrEmpty(_mapName))
            {
                // A named map uses a lowercased key built from the pattern, e.g. map Desert gives
                // "map/desert_name".
                _nameLabel.text = Game.Localization.Localization.GetText(string.Format(MapLocKeyPattern, _mapName.ToLower()), true);
            }
            else
            {
                _nameLabel.text = Game.Localization.Localization.GetText(RandomMapLocKey);
            }
        }
    }
}
