/*
 * Builds a paged grid of honor rewards from one template widget, keyed by reward type so they can
 * later be marked acquired by name. The first AddReward call reuses the template in place, and
 * each later call clones it beside the template. After each add, the page indicator and both arrow
 * switchers get the new page count. MarkAcquired only works after at least one AddReward, since
 * that call creates the lookup.
 */
using BattleMechs.Client.Message.Chest;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Game.Localization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class HonorRewardContainerWidget : Widget
    {
        /// <summary>
        /// Null until the first reward is added; that null state tells AddReward to reuse the
        /// template instead of cloning it.
        /// </summary>
        private Dictionary<string, HonorRewardWidget> _rewardWidgets;
        [SerializeField]
        private int _elementsPerPage = 6;

        private HonorRewardWidget RewardWidget { get { return @_.GetComponent<HonorRewardWidget>("#scrollRect#gridLayout#honorRewardWidget"); } }
        private Text RewardContainerTitle { get { return @_.GetComponent<Text>("#rewardContainerTitle"); } }
        private HorizontalScrollrectPageIndicator PageViewer { get { return @_.GetComponent<HorizontalScrollrectPageIndicator>("#pageViewer"); } }
        private ScrollRect ScrollView { get { return @_.GetComponent<ScrollRect>("#scrollRect"); } }
        private HorizontalScrollrectPageSwitcher PageSwitcherLeft { get { return @_.GetComponent<HorizontalScrollrectPageSwitcher>("#scrollRect#leftArrow"); } }
        private HorizontalScrollrectPageSwitcher PageSwitcherRight { get { return @_.GetComponent<HorizontalScrollrectPageSwitcher>("#scrollRect#rightArrow"); } }


        private void Awake()
        {
            SetRoot();
            RewardContainerTitle.TrySetText(Localization.GetText("battle_chests/hint_text"));
        }

        public void AddReward(BattleHonorRewardInfo honorReward)
        {
            SetRoot();

            if (_rewardWidgets == null)
            {
                _rewardWidgets = new Dictionary<string, HonorRewardWidget>();
                RewardWidget.gameObject.SetActive(true);
                RewardWidget.SetReward(honorReward);
                _rewardWidgets[honorReward.RewardType] = RewardWidget;
            }
            else
            {
                // The clone goes under the template's parent, so it lands in the same grid layout.
                var reward = Instantiate(RewardWidget, RewardWidget.transform.parent);
                reward.SetReward(honorReward);
                // A repeated reward type replaces the lookup entry, but the earlier widget stays
                // in the grid.
                _rewardWidgets[honorReward.RewardType] = reward;
            }

            // Integer division: 5 rewards give 5/6+1 = 1 page and 7 give 2. A single page is
            // passed on as 0 to all three paging controls.
            int pageCount = (_rewardWidgets.Count / _elementsPerPage) + 1;
            PageViewer.SetPageCount(pageCount == 1 ? 0 : pageCount, ScrollView);
            PageSwitcherLeft.SetPageCount(pageCount == 1 ? 0 : pageCount, ScrollView);
            PageSwitcherRight.SetPageCount(pageCount == 1 ? 0 : pageCount, ScrollView);
        }

        public void MarkAcquired(string rewardName)
        {
            HonorRewardWidget rewardWidget;
            if (_rewardWidgets.TryGetValue(rewardName, out rewardWidget))
            {
                rewardWidget.MarkAcquired();
            }
        }
    }
}
