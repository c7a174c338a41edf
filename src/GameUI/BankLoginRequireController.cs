using Game.Localization;
using UnityEngine;
using UnityEngine.UI;
using Game.Core;


namespace GameUI
{
    public class BankLoginRequireController : MonoBehaviour
    {
        //Labels
        private const string _tagTextInfo1 = "bank/making_purchases";
        private const string _tagTextInfoLoginAppStore = "bank/log_in_to_app_store";
        private const string _tagTextInfoLoginGooglePlay = "bank/log_in_to_google_play";
        private const string _tagTextButton = "ПЕРЕЙТИ";

        //Icons
        [SerializeField]
        private GameObject iconAppStore;
        [SerializeField]
        private GameObject iconGooglePlay; 
        [SerializeField]
        private GameObject redirectButton;
        [SerializeField]
        private Text textInfo1, textInfo2, buttonText;

        private bool hideButton = true;


        public void UpdateState()
        {
            if (ApplicationContext.MoneyController.IsSupported())
            {
                gameObject.SetActive(false);
                return;
            }

            textInfo1.text = Localization.GetText(_tagTextInfo1, false);
            buttonText.text = Localization.GetText(_tagTextButton, true);

            redirectButton.SetActive(!hideButton);
#if UNITY_IOS
            textInfo2.text = Localization.GetText(_tagTextInfoLoginAppStore, true);
            iconAppStore.SetActive(true);
#else
            textInfo2.text = Localization.GetText(_tagTextInfoLoginGooglePlay, true);
            iconGooglePlay.SetActive(true);
#endif

        }

        public void Redirect()
        {
#if UNITY_IOS
            Application.OpenURL("itms-apps://itunes.apple.com/app/idAPP_STORE_ID");
#elif UNITY_ANDROID
            Application.OpenURL("market://details?id=APP_PACKAGE_ID");
#endif

        }
    }
}
