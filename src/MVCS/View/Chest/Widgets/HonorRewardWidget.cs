/*
 * Displays one honor reward. The type-specific icon and localized description come from a
 * serialized icon collection, the honor amount is printed as a number, and MarkAcquired switches
 * the cell to its acquired look.
 */
using BattleMechs.Client.Message.Chest;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;
using GameUI;

namespace MVCS.View.Chest.Widgets
{
    public class HonorRewardWidget : Widget
    {
        [SerializeField]
        private HonorIconCollection _collection;

        private Image RewardIcon { get { return @_.GetComponent<Image>("#icon"); } }
        private Text RewardDescription { get { return @_.GetComponent<Text>("#description"); } }
        private Image IconHonor { get { return @_.GetComponent<Image>("#iconHonor"); } }
        private Text RewardValue { get { return @_.GetComponent<Text>("#rewardValue"); } }
        private Image AcquiredMark { get { return @_.GetComponent<Image>("#acquiredMark"); } }

        public void SetReward(BattleHonorRewardInfo reward)
        {
            SetRoot();
            var iconInfo = _collection.GetIconInfo(reward.RewardType);
            RewardIcon.sprite = iconInfo.Sprite;
            // The reward's position is the format argument for the description key taken from the
            // collection.
            RewardDescription.text = Localization.GetFormattedText(iconInfo.LocKey, reward.Position, false);
            RewardValue.text = reward.Honor.ToString();
        }

        public void MarkAcquired()
        {
            // Swaps the reward icon for the acquired mark and sets the honor icon's tint to plain
            // white.
            RewardIcon.gameObject.SetActive(false);
            IconHonor.color = Color.white;
            AcquiredMark.gameObject.SetActive(true);
        }
    }
}
