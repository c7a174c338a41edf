/*
 * Quest row that opens the dream squad screen for its quest. The share button and a successful
 * Facebook login both go through ShowDreamSquadScreen. When the service reports failure, a popup
 * offers a Facebook connect button. That button requests the friends permission and logs in, and a
 * successful login retries the screen. The login holder is released when the row is destroyed.
 */
namespace GameUI
{
    using BattleMechs.Client.Message;
    using Game.Core;
    using UnityEngine;
    using UnityEngine.UI;
    using Game.Localization;

    public class DreamSquadQuestListElement : BaseQuestListElement
    {
        [SerializeField]
        private Button _callButton;

        private Holder _facebookLoginHolder;

        private const string FbFailedLinkingTag = "error/fb_link_failed";
        private const string FbConnectTag = "hangar/menu/button_link_fb";

        private const string FbButtonPath = "UI/Popups/FacebookButton";
        
        public void ConnectToFacebook()
        {
            MenuContext.FacebookService.RequireFriendsPermission();

            // ShowDreamSquadScreen is the success callback, so linking retries opening the screen.
            _facebookLoginHolder = MenuContext.FacebookService.LoginFacebook(ShowDreamSquadScreen, FailedConnectToFacebook);
        }
        
        public override void FillQuestElementFields(QuestInfo info)
        {
            base.FillQuestElementFields(info);

            // The call button hides once progress reaches the target, for example at 3 of 3.
            _callButton.gameObject.SetActive(info.current < info.target);
        }

        public void OnShareButtonClick()
        {
            ShowDreamSquadScreen();
        }
        
        protected override void OnDestroy()
        {
            Holder.SafeRelease(ref _facebookLoginHolder);

            base.OnDestroy();
        }

        private void ShowDreamSquadScreen()
        {
            // _questInfo comes from the base element, so a fill must have happened first.
            MenuContext.DreamSquadService.ShowDreamSquadScreen(_questInfo, FailedShowDreamSquadScreen);
        }

        private void FailedShowDreamSquadScreen()
        {
            // The popup's only action is the connect button built from FbButtonPath, which loops
            // back into ConnectToFacebook.
            var uiParams = new UniversalPopupParameters
            {
                DialogType = UniversalPopupParameters.PopupType.InfoPopup,
                MainText = Localization.GetText(FbFailedLinkingTag, false),
                Buttons = new ButtonForPopupParameters[]
                {
                    new ButtonForPopupParameters
                    {
                        PrefabPath = FbButtonPath,
                        Text = Localization.GetText(FbConnectTag, true),
                        OnClick = ConnectToFacebook
                    }
                },
                HideButton = true
            };

            UniversalPopup.Create(uiParams);
        }

        private void FailedConnectToFacebook()
        {
            // Clearing the field leaves OnDestroy nothing to release after a failed login.
            _facebookLoginHolder = null;

            ErrorPopup.Create(null, string.Empty, Localization.GetText(FbFailedLinkingTag, false), Localization.GetText("OK", true));
        }
    }
}
