/*
 * Fills a fixed array of preset buttons from a preset source, one button per preset in the
 * source's order, and forwards their selection and purchase events. Init must run before use and
 * may run again. It first drops the handlers of the previous fill. It then works out each button's
 * state from the panel type, shows the button, marks the selected one and subscribes to it.
 * Finally it hides the leftover buttons. MarkSelected later moves the highlight among the
 * subscribed buttons only, and OnDestroy unsubscribes them.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace GameUI.Presets
{
    /// <summary>
    /// Row of numbered preset buttons, one a preset of the source. It reports the index the
    /// player picks (Selected) and a bought preset (Bought); the owner decides and marks the
    /// selection.
    /// </summary>
    public class PresetsChoosePanel : MonoBehaviour
    {
        /// <summary>
        /// Chooses how GetState decides each button's state.
        /// </summary>
        public enum Type
        {
            /// <summary>Every preset: purchased ones open, the next one for sale, the rest blocked.</summary>
            ShowAll,
            /// <summary>Only presets that hold mechs.</summary>
            ShowUsable,
            /// <summary>In battle: every preset that holds mechs can be picked.</summary>
            AllPresetsSelectable,
            /// <summary>In battle with switching locked: the active preset and the test-drive presets past the hangar ones.</summary>
            BasicAndCustomPreset
        }

        /// <summary>
        /// Whether the panel stays visible when at most one preset is not blocked.
        /// </summary>
        public enum SinglePresetBehaviour
        {
            ShowSingle,
            HideSingle
        }

        /// <summary>
        /// Buttons are reused in order; presets beyond their count are not shown.
        /// </summary>
        [SerializeField] private BasePresetsChooseButton[] _buttons;
        [SerializeField] private GameObject _container;

        public event Action<int> Selected;
        public event Action Bought;

        public int SelectionIndex { get; private set; }

        /// <summary>
        /// Buttons subscribed by the last Init, kept so their handlers can be removed before a
        /// refill or on destroy.
        /// </summary>
        private readonly List<BasePresetsChooseButton> _subscribed = new List<BasePresetsChooseButton>();

        public void Init(Type type, int selectedIndex, IPresetsPanelSource source, SinglePresetBehaviour singleBehaviour)
        {
            // Dropping the old handlers first keeps a button reused by a second Init from raising
            // Selected twice.
            Unsubscribe();

            var shown = 0;
            var buttonIndex = 0;
            foreach (var presetIndex in source.PresetIndexes)
            {
                // Presets past the last button are dropped; with 3 buttons and 5 preset indexes,
                // only the first 3 appear.
                if (buttonIndex >= _buttons.Length)
                {
                    break;
                }

                var state = GetState(type, presetIndex, selectedIndex, source);
                var button = _buttons[buttonIndex++];
                button.gameObject.SetActive(true);
                button.Init(presetIndex, state);
                // Selection compares preset indexes, not button positions, so it still holds when
                // the source skips indexes.
                button.MarkSelected(presetIndex == selectedIndex);
                button.Selected += OnButtonSelected;
                // Only the PresetsChooseButton kind reports purchases; other buttons report
                // selection alone.
                var buyButton = button as PresetsChooseButton;
                if (buyButton != null)
                {
                    buyButton.Bought += OnButtonBought;
                }
                _subscribed.Add(button);

                // shown counts non-blocked buttons; it decides the panel's visibility, not which
                // buttons are active.
                if (state != BasePresetsChooseButton.State.Blocked)
                {
                    shown++;
                }
            }

            for (var i = buttonIndex; i < _buttons.Length; i++)
            {
                _buttons[i].gameObject.SetActive(false);
            }

            SelectionIndex = selectedIndex;

            // With HideSingle and shown of 0 or 1, the panel hides; _container, when set, is
            // hidden in place of the panel's own object.
            var panelVisible = shown > 1 || singleBehaviour == SinglePresetBehaviour.ShowSingle;
            (_container != null ? _container : gameObject).SetActive(panelVisible);
        }

        public void MarkSelected(int presetIndex)
        {
            // Raises no Selected event; the owner calls it once it accepts a choice.
            SelectionIndex = presetIndex;
            foreach (var button in _subscribed)
            {
                // Buttons hidden by Init are not in _subscribed, so only shown buttons change.
                button.MarkSelected(button.Index == presetIndex);
            }
        }

        private static BasePresetsChooseButton.State GetState(Type type, int presetIndex, int selectedIndex, IPresetsPanelSource source)
        {
            switch (type)
            {
                // With PurchasedPresetsCount 2, purchased presets open, preset 2 is Purchaseable,
                // and unpurchased presets 3 and up are Blocked.
                case Type.ShowAll:
                    if (source.IsPresetPurchased(presetIndex))
                    {
                        return BasePresetsChooseButton.State.Opened;
                    }
                    return presetIndex == source.PurchasedPresetsCount
                        ? BasePresetsChooseButton.State.Purchaseable
                        : BasePresetsChooseButton.State.Blocked;

                case Type.BasicAndCustomPreset:
                    // Indexes at or past the hangar maximum count as test-drive presets; without
                    // server params, none do.
                    var isTestDrive = Player.serverCustomParamsData != null
                                      && presetIndex >= Player.serverCustomParamsData.HangarPresetsConfig.HangarPresetsMaxCount;
                    // Even the selected preset or a test-drive preset stays blocked unless the
                    // source calls it usable.
                    return (presetIndex == selectedIndex || isTestDrive) && source.IsPresetUsable(presetIndex)
                        ? BasePresetsChooseButton.State.Opened
                        : BasePresetsChooseButton.State.Blocked;

                // ShowUsable and AllPresetsSelectable both land here: usable presets open, all
                // others are blocked.
                default:
                    return source.IsPresetUsable(presetIndex)
                        ? BasePresetsChooseButton.State.Opened
                        : BasePresetsChooseButton.State.Blocked;
            }
        }

        private void OnButtonSelected(int presetIndex)
        {
            // Forwards the preset index, not the button position.
            Selected.SafeInvoke(presetIndex);
        }

        private void OnButtonBought()
        {
            Bought.SafeInvoke();
        }

        private void Unsubscribe()
        {
            foreach (var button in _subscribed)
            {
                button.Selected -= OnButtonSelected;
                var buyButton = button as PresetsChooseButton;
                if (buyButton != null)
                {
                    buyButton.Bought -= OnButtonBought;
                }
            }
            _subscribed.Clear();
        }

        /// <summary>
        /// Unsubscribing here stops the buttons from calling into a destroyed panel.
        /// </summary>
        private void OnDestroy()
        {
            Unsubscribe();
        }
    }
}
