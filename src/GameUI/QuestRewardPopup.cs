/*
 * Shows the reward for a finished quest. Create loads the prefab, shows the quest's first reward
 * (or null when the quest has none) through a ContentItemInfoRenderer set up in Awake, and stores
 * the quest. On Close the popup posts a QuestFinishedMailMessage and asks the quests manager to
 * fetch again. Close relies on _info having been set, so the popup is expected to come from
 * Create.
 */
using BattleMechs;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Game.Mail;
using GameUI.UI_3._0;
using GameUI.UI_3._0.CommonLinks;
using Solvovel.App.Components;
using UnityEngine;

namespace GameUI
{
    public class QuestRewardPopup : Window
    {
        [SerializeField]
        private RectTransform _rewardTransform;

        private readonly ContentItemInfoRenderer _rewardWidget = new ContentItemInfoRenderer();

        private QuestInfo _info;

        protected override void Awake()
        {
            base.Awake();

            _rewardWidget.SetRoot(_rewardTransform);
            // Reward amounts are shown as big-value strings, rounded up.
            _rewardWidget.ValueFormat = value => UIUtils.GetStringForBigValues(value, UIUtils.RoundRule.Ceiling);
        }

        public static QuestRewardPopup Create(QuestInfo quest)
        {
            var popup = UIUtils.InstantinateElement("UI/Popups/QuestRewardPopup");
            var questRewardPopup = popup.GetComponent<QuestRewardPopup>();

            // Only the first entry of the reward list is shown; an empty list passes null to the
            // widget.
            var itemInfo = quest.reward.Rewards.Count > 0 ? quest.reward.Rewards[0] : null;

            questRewardPopup.SetParams(itemInfo);
            questRewardPopup._info = quest;
            return questRewardPopup;
        }

        public override void Close()
        {
            // The finished-quest mail is queued before the quest list is fetched again and the
            // window closes.
            MailMessenger.AddMessageToInbox(new QuestFinishedMailMessage(_info));
            MenuContext.QuestsManager.immediatelyFetch();
            base.Close();
        }

        public void SetParams(ContentItemInfo quest)
        {
            _rewardWidget.ActivateState(quest);
        }

    }
}
