/*
 * Toggle row for choosing a duel game mode; a null mode is allowed. Create instantiates the shared
 * preferences row prefab, joins the given toggle group, sets the label and stores the callback.
 * The row is pre-selected when its mode equals the current duel's preferred mode. Each toggle
 * change swaps the indicator icon and reports the mode and its selected state to the callback.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;
using Scripts.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DuelModeListElement : MonoBehaviour
{
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private Text _nameLabel;
    [SerializeField]
    private ChangeIconById _indicator;

        private Action<GameMode?, bool> _onValueChanged;
        private GameMode? _mode;

        public static DuelModeListElement Create(GameMode? modeName, ToggleGroup group, Action<GameMode?, bool> onValueChanged)
        {
            DuelModeListElement element = UIUtils.InstantinateElement("UI/ListElements/ChangeDuelPreferencesListElement").GetComponent<DuelModeListElement>();
            element._toggle.group = group;
            element.SetModeInfo(modeName);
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
            _onValueChanged.SafeInvoke(_mode, isSelected);
        }

        private void SetModeInfo(GameMode? mode)
        {
            _mode = mode;
            // Pre-selection needs a valid duel; with no duel, every row keeps the prefab's toggle
            // state.
            if (DuelManager.HasValidDuel && _mode == PlayerContext.DuelManager.Duel.State.DuelPreferences.GameMode)
            {
                _toggle.isOn = true;
            }
            
            _nameLabel.text = Game.Localization.Localization.GetText(ModeNamingUtils.GetModeLocalizationKey(_mode));
        }
    }
