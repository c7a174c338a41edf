/*
 * Fills one row of the post-combat rewards list and opens an info popup when the row is clicked.
 * The amount shown comes from the hard amount, the soft amount for "N_DAY_WIN" rewards, or a fixed
 * "+100%" text. The name is localised, with "N_DAY_WIN" keys first formatted with the reward
 * count.
 */
using System;
using BattleMechs.Client.Message.Battle;
using Facebook.Unity;
using Game.Localization;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
    public class RewardsListElement : BaseListElement
    {
        public Image iconImage;
        public Text nameText;
        public Text rewardText;
        public Image hcIcon;
        public Image scIcon;

        private const string RewardBonus = "+100%";
        
        private Reward _reward;

        private string _desc = string.Empty;
        
        public void SetValues(string nameKey, Sprite iconSprite, string desc, Reward reward)
        {
            _reward = reward;
            iconImage.sprite = iconSprite;
            // The hard amount takes priority, even when the type is "N_DAY_WIN".
            if (reward.hardAmount > 0)
            {
                rewardText.text = UIUtils.GetFormatedStringForBigValues(reward.hardAmount);
                hcIcon.gameObject.SetActive(true);
            }
            else if (reward.rewardType.Equals("N_DAY_WIN"))
            {
                rewardText.text = UIUtils.GetFormatedStringForBigValues(reward.softAmount);
                scIcon.gameObject.SetActive(true);
            }
            else
            {
                rewardText.text = RewardBonus;
            }

            if (reward.rewardType.Equals("N_DAY_WIN"))
            {
                // Here nameKey is a format string: the count is inserted before the lookup. No
                // description is stored for this type, because its popup is the win bonus one.
                nameText.text = Localization.GetText(string.Format(nameKey, reward.count), false);
            }
            else
            {
                nameText.text = Localization.GetText(nameKey, false);
                _desc = desc;
            }
        }

        public void OnInfoClick()
        {
            if (_reward.rewardType.Equals("N_DAY_WIN"))
            {
                // The popup receives count minus one, so a count of 3 passes 2.
                WinBonusPopup.Create(_reward.count - 1);
            }
            else if (!string.IsNullOrEmpty(_desc))
            {
                // When no description was stored, the click does nothing.
                UniversalPopup.CreateSimple(_desc, null);
            }
        }
    }
}
