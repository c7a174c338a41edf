/*
 * Hangar preset button with optional disabled and purchase views. Blocked presets show the
 * disabled overlay if one is assigned, and otherwise the button hides. Purchasable presets show
 * the buy view and pass its OnBought on as Bought.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace GameUI.Presets
{
    public class PresetsChooseButton : BasePresetsChooseButton
    {
        [Header("States (optional)")]
        [SerializeField] private GameObject _disabledState;
        [SerializeField] private PresetsChooseButtonBuyState _buyState;

        public event Action Bought;

        public override void Init(int index, State state)
        {
            // The base Init runs SetDisabled for blocked presets before the buy view is set up.
            base.Init(index, state);
            var isPurchaseable = state == State.Purchaseable;
            if (_buyState != null)
            {
                _buyState.gameObject.SetActive(isPurchaseable);
                if (isPurchaseable)
                {
                    _buyState.Init();
                    // This handler is removed in OnDestroy, so the buy view stops calling into a
                    // destroyed button.
                    _buyState.OnBought += PresetBought;
                }
            }
            else if (isPurchaseable)
            {
                // A purchasable preset with no buy view is only logged, and the button stays as it
                // is.
                Debug.LogError("An attempt to enabled buy preset state while buy state is not included");
            }

        }
        
        protected override void SetDisabled()
        {
            if (_disabledState != null)
            {
                _disabledState.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void PresetBought()
        {
            Bought.SafeInvoke();
        }

        private void OnDestroy()
        {
            if (_buyState != null)
            {
                _buyState.OnBought -= PresetBought;
            }
        }
    }
}
