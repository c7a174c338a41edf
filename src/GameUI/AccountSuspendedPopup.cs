/*
 * Popup for a suspended account at login. Create copies the player name from the login error's
 * support metadata and prepares the Helpshift service for banned users when the error names it as
 * helpdesk. It then instantiates the popup holding that error. Contact support falls back to a ban
 * email when Helpshift is unavailable, and otherwise opens a conversation tagged "ban". Hiding the
 * popup reloads the player.
 */
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Support;
using BattleMechs.Client.Message;
using Game.Core;
using UI.Utils;
using UnityEngine;

namespace GameUI
{
    public class AccountSuspendedPopup : Window
    {
        private LoginErrorMessage _loginErrorMessage;

        private const string BanSupportTag = "ban";
        private const string SuspendedPopupPath = "UI/Popups/AccountSuspendedPopup";

        private const string HelpshiftContactLink =
            "https://support.example/a/game/?s=how-to-contact-us&f=how-to-contact-us&p=web";

        public static void Create(PlayerRequestFailInfo errorCallback)
        {
            // Any other error message type leaves loginErrorMessage null; the popup is still
            // created and later uses the metadata-loading path.
            var loginErrorMessage = errorCallback.ErrorMessage as LoginErrorMessage;
            if (loginErrorMessage != null)
            {
                string playerName;
                // Player.name changes only when a name is found in the metadata.
                if (HelpshiftMetaExtractor.RetrieveNameFromMeta(loginErrorMessage.supportInfo, out playerName))
                {
                    Player.name = playerName;
                }

                // Compared against the enum member's name string.
                if (loginErrorMessage.helpdesk == SupportChatInfo.HelpDeskType.Helpshift.ToString())
                {
                    MenuContext.HelpshiftService.InitializeForBanned();
                }
            }

            var popupComponent = UIUtils.InstantinateElement(SuspendedPopupPath).GetComponent<AccountSuspendedPopup>();
            popupComponent._loginErrorMessage = loginErrorMessage;
        }

        public void OnContactSupportClick()
        {
            if (!HelpshiftService.IsAvailable())
            {
                // The email uses the ban title and prefix with an empty body.
                ApplicationContext.MailService.SendEmailWithInfo(ApplicationContext.MailService.TitleBan,
                                                               string.Empty,
                                                               ApplicationContext.MailService.PrefixBan);
                return;
            }

            // The support info from Create is reused directly; without it, metadata is loaded
            // first.
            if (_loginErrorMessage != null)
            {
                var helpshiftSupportInfo = _loginErrorMessage.supportInfo;
                MenuContext.HelpshiftService.ShowConversationWithMeta(helpshiftSupportInfo, new[] {BanSupportTag});
            }
            else
            {
                var holder = MenuContext.HelpshiftService.LoadMetaAndShowConversation(
                                                                                     () =>
                                                                                     MenuContext.CoreGameUI.
                                                                                                 HideLoadingSplash(),
                                                                                     new[] {BanSupportTag});
                // The splash is shown only when a non-null holder came back; the completion
                // callback hides it.
                if (holder != null)
                {
                    MenuContext.CoreGameUI.ShowLoadingSplash(true);
                }
            }
        }

        public override void OnHide()
        {
            // The reload runs on every hide, not only from the reload button.
            OnReloadClick();
            base.OnHide();
        }
            

        public void OnReloadClick()
        {
            Player.Reload();
        }
    }
}
