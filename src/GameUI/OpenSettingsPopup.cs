/*
 * Shows a prompt that sends the player to the device settings and reports the choice to analytics.
 * Create instantiates the prefab and then calls Setup. On an OS older than RequiredOSVersion,
 * Setup hides the No button and relabels Yes with the localized OK text, which leaves a single
 * acknowledgement button. Hide and Cancel record "later". OK opens the native settings and records
 * "settings" before the base window handles the click.
 */
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using Game.Localization;
using Game.Diagnostics;

namespace GameUI
{
    public class OpenSettingsPopup : Window
    {
        #region Serialized
        [SerializeField] private GameObject _noButton;
        [SerializeField] private Text _yesButtonText;
        #endregion Serialized

        #region Constants
        private const string RequiredOSVersion = "8.0";
        
        private const string WindowTypeAnalyticsKey = "settings_window";

        private const string OkTag = "OK";

        private const string _acceptResult = "settings";
        private const string _cancelResult = "later";
        #endregion Constants

        public static OpenSettingsPopup Create()
        {
            var popup = UIUtils.InstantinateElement("UI/Popups/OpenSettingsPopup").GetComponent<OpenSettingsPopup>();
            popup.Setup();

            return popup;
        }

        public void Setup()
        {
            if(!NativeUtils.IsOSVersionGreaterOrEqual(RequiredOSVersion))
            {
                _noButton.SetActive(false);
                _yesButtonText.text = Localization.GetText(OkTag, true);
            }     
        }

        public override void OnHideButtonClick()
        {
            // Hide and Cancel send the same "later" result, so the two dismiss paths cannot be
            // told apart in analytics.
            TrackEvent(_cancelResult); 
            base.OnHideButtonClick();
        }

        public override void OnCancelButtonClick()
        {
            TrackEvent(_cancelResult); 
            base.OnCancelButtonClick();
        }

        public override void OnOKButtonClick()
        {
            NativeUtils.OpenSettings();
            TrackEvent(_acceptResult);
            base.OnOKButtonClick();
        }

        private void TrackEvent(string option)
        {       
            // The empty second argument is the slot where PushConfirmationPopup passes the push
            // reason of its message.
            AnalyticsUtils.TrackPushRequestWindow(
                option, string.Empty, WindowTypeAnalyticsKey);
        }
    }
}
