/*
 * Buy view for an extra hangar preset. Init shows the hard-currency price. Clicking buy opens a
 * confirmation popup whose OK button starts the purchase through GaragePresetsService behind a
 * loading splash. Success or failure hides the splash and closes the popup; success also raises
 * OnBought, and failure shows an error popup except for NotEnoughCash.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game;
using Game.Core;
using Game.Localization;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Presets
{
    public class PresetsChooseButtonBuyState : MonoBehaviour
    {
        private const string ConfirmationPopupText = "hangars/purchase_confirm_text";
        /// <summary>
        /// Localization key for the error popup text.
        /// </summary>
        private const string LoadingErrorTag = "Buying error";

        [Header("Price Fields")]
        [SerializeField] private Image _imagePrice;
        [SerializeField] private Text _textPrice;

        /// <summary>
        /// Kept so that cancel and the purchase callbacks can close the popup they belong to.
        /// </summary>
        private UniversalPopup _confirmationPopup;

        public event System.Action OnBought;

        public void Init()
        {
            _textPrice.text = Player.PresetsServerData.Config.HangarPresetsPriceHard.ToString();
        }

        public void OnBuyClicked()
        {
            var cancelButton = UniversalPopup.DefaultCancelButton;
            // Cancel closes the popup itself, because the popup below does not hide on button
            // clicks.
            cancelButton.OnClick = CloseConfirmationPopup;

            // HideAfterAnyButtonClick is off, so the popup stays up while the purchase runs and is
            // closed by the success or failure callback.
            var parameters = new UniversalPopupParameters
            {
                MainText = Localization.GetText(ConfirmationPopupText),
                DialogType = UniversalPopupParameters.PopupType.Dialog,
                HideAfterAnyButtonClick = false,
                HideButton = true,
                Buttons = new []
                {
                    cancelButton,
                    new ButtonForPopupParameters()
                    {
                        Text = Localization.GetText("OK", true),
                        Decision = ButtonDecisionColor.Good,
                        OnClick = BuySet,
                        Price = Player.PresetsServerData.Config.HangarPresetsPriceHard.ToPrice(Price.CurrencyType.HARD)
                    }
                }
            };

            _confirmationPopup = UniversalPopup.Create(parameters);
        }

        private void BuySet()
        {
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            MenuContext.GaragePresetsService.BuyPreset(BuyPresetSuccess, BuyPresetFailed);
        }

        private void BuyPresetSuccess()
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            CloseConfirmationPopup();
            OnBought.SafeInvoke();
        }
        
        private void BuyPresetFailed(int status, ResponseError code, ErrorMessage message)
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            CloseConfirmationPopup();
            // NotEnoughCash gets no error popup from here.
            if (code != ResponseError.NotEnoughCash)
            {
                ErrorPopup.Create(Localization.GetText(LoadingErrorTag));
            }
        }

        private void CloseConfirmationPopup()
        {
            // Null before the first buy click.
            if (_confirmationPopup != null)
            {
                _confirmationPopup.Close();
            }
        }
    }
}
