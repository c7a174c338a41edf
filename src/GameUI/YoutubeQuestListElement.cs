/*
 * Quest row for a subscribe link. A click hides the button, shows loading and reports the click
 * with the link to the quests manager. Success opens the URL, while an error logs and puts a mail
 * message with the failure info in the inbox. The row follows the manager's list-updated event to
 * refresh its progress and unsubscribes when destroyed.
 */
namespace GameUI
{
    using System.Collections.Generic;
    using BattleMechs.Client;
    using BattleMechs.Client.Api.V1.Quests;
    using BattleMechs.Client.Message;
    using Game.Core;
    using Game.Mail;
    using UnityEngine;
    using UnityEngine.UI;

    public class YoutubeQuestListElement : BaseQuestListElement
    {
        [SerializeField]
        private Button _subscribeButton;

        private Holder _clickHolder;

        private void Start()
        {
            MenuContext.QuestsManager.OnListUpdated += ListUpdated;
        }

        protected override void OnDestroy()
        {
            if (MenuContext.QuestsManager != null)
            {
                MenuContext.QuestsManager.OnListUpdated -= ListUpdated;
            }

            Holder.SafeRelease(ref _clickHolder);
            base.OnDestroy();
        }

        public override void FillQuestElementFields(QuestInfo info)
        {
            base.FillQuestElementFields(info);

            var isClickButtonVisible = info.current < info.target;
            // The subscribe button shows only while current is below target.
            _subscribeButton.gameObject.SetActive(isClickButtonVisible);
        }

        public void OnSubscribeButtonClick()
        {
            SetLoadingState(true);
            _subscribeButton.gameObject.SetActive(false);

            // Always save a link as it is in config,
            // for the case if the link will be changed before receiving reward
            _clickHolder = MenuContext.QuestsManager.click(_questInfo.id, _questInfo.link, ClickQuestCallback, ErrorCallback);
        }

        private void ClickQuestCallback()
        {
            SetLoadingState(false);
            // The URL opens only after the click has been accepted.
            Application.OpenURL(_questInfo.link);
        }

        private void ErrorCallback(int status, ResponseError code, ErrorMessage message)
        {
            Debug.Log(string.Format("Error: {0}, {1}, {2}", status, code, message));

            // The button stays hidden after an error until the row is filled again.
            SetLoadingState(false);
            var failInfo = RestClientUtils.GetFailInfo(status, code, message);
            MailMessenger.AddMessageToInbox(new QuestErrorReceivedMailMessage(failInfo));
        }

        private void ListUpdated(List<QuestInfo> list)
        {
            // The row refills only when the updated list holds this quest's id.
            QuestInfo listQuest = list.Find(q => q.id == _questInfo.id);
            if (listQuest != null)
            {
                var item = list.Find(q => q.id == _questInfo.id);
                FillQuestElementFields(item);
            }
        }
    }
}
