/*
 * Popup for a welcome-bonus mail message. It shows the localized welcome text with the streamer's
 * name and, when the message carries a mech reward, renders that mech with its level and type.
 * Create loads the prefab and stores the message that OnShow and Close read later, so the popup
 * must be made through Create. Closing marks the message as read, and OK asks the server to
 * subscribe and opens the URL returned as the response id.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Localization;
using Game.Mail;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class YouTubeWelcomeBonusPopup : Window
    {
        [SerializeField]
        private Text _description;

        [SerializeField]
        private EquipmentRenderer _equipRenderer;

        [SerializeField]
        private Text _mechLevel;

        [SerializeField]
        private Text _mechName;

        private WelcomeBonusMailMessage _message;

        private const string PrefabPath = "UI/Popups/YouTubeWelcomeBonusPopup";
        private const string YouTubeWelcomeTag = "feature/youtube/welcome_text";

        public static YouTubeWelcomeBonusPopup Create(WelcomeBonusMailMessage message)
        {
            var popupObject = UIUtils.InstantinateElement(PrefabPath);
            var popup = popupObject.GetComponent<YouTubeWelcomeBonusPopup>();
            popup._message = message;

            return popup;
        }

        public override void OnShow()
        {
            base.OnShow();

            _description.TrySetText(Localization.GetFormattedText(YouTubeWelcomeTag, _message.StreamerName));

            // Only the first reward is used; without one, the mech fields stay as they are in the
            // prefab.
            var mechReward = _message.MechReward.GetSafe(0);
            if (mechReward == null)
                return;
            _equipRenderer.RenderMech(mechReward.mechType, string.Empty, mechReward.equipment);
            _mechLevel.TrySetText(mechReward.mechLevel.ToString());
            _mechName.TrySetText(mechReward.mechType);
        }

        public override void Close()
        {
            base.Close();

            // Marking the message read on every close, not only on OK, ties its read state to the
            // popup being dismissed.
            MailMessenger.MarkMessageAsRead(_message);
        }

        public override void OnOKButtonClick()
        {
            base.OnOKButtonClick();

            RestApiClient.PlayerResource.Subscribe(OnSubscribeSuccess, OnSubscribeFail);
        }

        private void OnSubscribeSuccess(BeanWithId bean)
        {
            // The returned bean's id holds the URL that is opened.
            Application.OpenURL(bean.id);
        }

        private void OnSubscribeFail(int status, ResponseError code, ErrorMessage message)
        {
            // A failure is only logged; the popup takes no other action.
            Debug.LogErrorFormat("Error: {0}, {1}, {2}", status, code, message);
        }
    }
}
