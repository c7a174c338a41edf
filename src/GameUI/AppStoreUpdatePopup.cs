/*
 * Popup whose OK button opens the client store URL from the current build configuration, replacing
 * the Window OK handling.
 */
using UnityEngine;

namespace GameUI
{
    public class AppStoreUpdatePopup : Window
    {
        public static AppStoreUpdatePopup Create()
        {
            return UIUtils.InstantinateElement("UI/Popups/AppStoreUpdatePopup").GetComponent<AppStoreUpdatePopup>();
        }

        public override void OnOKButtonClick()
        {
            Application.OpenURL(BuildSettings.BuildInfo.CurrentConfig.ClientStoreUrl);
        }
    }
}
