/*
 * Quest row for linking Facebook. The network button stays visible while the quest is incomplete.
 * ConnectToFacebook starts a login without a success handler. Progress comes back through the
 * quests manager's list-updated event: the row subscribes in Start, unsubscribes in OnDestroy, and
 * refills itself when the list holds its quest id.
 */
namespace GameUI
{
    using System.Collections.Generic;
    using BattleMechs.Client;
    using BattleMechs.Client.Message;
    using Game.Core;
    using UnityEngine;
    using UnityEngine.UI;
    using Game.Localization;

    public class FacebookQuestListElement : BaseQuestListElement
    {
        [SerializeField]
        private Button _networkButton;

        private Holder _facebookLoginHolder;

        private const string FbFailedLinkingTag = "error/fb_link_failed";

        private void Start()
        {
            MenuContext.QuestsManager.OnListUpdated += ListUpdated;
        }

        protected override void OnDestroy()
        {
            // The manager may already be null during teardown, so the handler is removed only when
            // it exists.
            if (MenuContext.QuestsManager != null)
            {
                MenuContext.QuestsManager.OnListUpdated -= ListUpdated;
            }

            Holder.SafeRelease(ref _facebookLoginHolder);
            base.OnDestroy();
        }
        
        public override void FillQuestElementFields(QuestInfo info)
        {
            base.FillQuestElementFields(info);

            var isClickButtonVisible = info.current < info.target;
            _networkButton.gameObject.SetActive(isClickButtonVisible);
        }

        public void ConnectToFacebook()
        {
            // No success handler: the row refreshes only when the quests manager raises
            // OnListUpdated.
            _facebookLoginHolder = MenuContext.FacebookService.LoginFacebook(null, FailedConnectToFacebook);
        }

        private void ListUpdated(List<QuestInfo> list)
        {
            // Find returns null when this quest is absent, leaving the row unchanged.
            QuestInfo listQuest = list.Find(q => q.id == _questInfo.id);

            if (listQuest != null)
            {
                var item = list.Find(q => q.id == _questInfo.id);
                FillQuestElementFields(item);
            }
        }

        private void FailedConnectToFacebook()
        {
            ErrorPopup.Create(null, string.Empty, Localization.GetText(FbFailedLinkingTag, false), Localization.GetText("OK", true));
        }
    }
}
