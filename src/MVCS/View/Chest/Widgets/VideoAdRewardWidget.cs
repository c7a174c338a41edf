/*
 * Shows the first reward of a video-ad reward collection through a ContentItemInfoRenderer. The
 * renderer is rooted at this widget's transform in Awake and formats values as money.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using GameUI.UI_3._0.CommonLinks;
using Solvovel.App.Components;
using UnityEngine;

namespace MVCS.View.Chest.Widgets
{
    public class VideoAdRewardWidget : Widget
    {
        private readonly ContentItemInfoRenderer _rewardWidget = new ContentItemInfoRenderer();

        private void Awake() {
            _rewardWidget.SetRoot(transform);
            _rewardWidget.ValueFormat = UIUtils.GetFormattedStringForMoney;
        }

        public void SetReward(Collection<ContentItemInfo> videoAdRewards) {
            // The caller must pass at least one reward; only the one at index 0 is displayed and
            // any others are ignored.
            var reward = videoAdRewards[0];
            _rewardWidget.ActivateState(reward);
        }
    }
}
