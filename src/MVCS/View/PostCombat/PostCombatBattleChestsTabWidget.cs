/*
 * Runs the post-combat battle chest tab. It lists honor rewards, fills the chest strip step by
 * step as the honor wrapper's additions play out, and opens a popup for each chest reward reached.
 * Init must run first, because it stores the mediator and wires every signal, each subscription
 * being disposed with this widget. SetChestsData then supplies the chest status and honor wrapper.
 * The fill advances when BattleRewardWiget signals its animation is done and when a chest renderer
 * reports a new honor level. _doneFilling gates Skip and the battle button, and Skip flushes all
 * remaining additions and chains their reward popups.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;
using GameUI;
using MVCS.View.Chest.Battle;
using MVCS.View.Chest.Widgets;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace MVCS.View.PostCombat
{
    public class PostCombatBattleChestsTabWidget : Widget
    {
        [HideInInspector]
        public readonly Signal OnProgressSkipped = new Signal();
        [HideInInspector]
        public readonly Signal OnVideoAdClick = new Signal();

        /// <summary>
        /// Set only by Init; almost every member dereferences it, so Init has to run before them.
        /// </summary>
        private PostCombatMediator _context;
        private BattleChestHonorWrapper _honorValue;
        /// <summary>
        /// Stays null until the first SetChestsData call, which uses that null to add the honor
        /// rewards only once.
        /// </summary>
        private BattleChestStatusMessage _chestStatus;
        private int _currentProgressItem;
        /// <summary>
        /// Stays false until BattleRewardWiget reports its animation done or Skip runs, so
        /// TryNextStep does nothing before then and chest filling waits for the reward animation.
        /// </summary>
        private bool _canDoNextStep;
        /// <summary>
        /// Set by OnDoneFilling and never cleared in this class; it blocks repeated Skip calls,
        /// re-runs the done handling in OnEnable and is half of the battle button condition.
        /// </summary>
        private bool _doneFilling;

        /// <summary>
        /// Each of these properties looks up its child by link path on every access instead of
        /// caching the result.
        /// </summary>
        private BattleChestContainerDataGroup ChestContainerDataGroup
        {
            get { return RequireLinks<BattleChestContainerDataGroup>("#chestDataGroup"); }
        }
        private ScrollRect ScrollRect
        {
            get { return GetComponent<ScrollRect>("#chestDataGroup"); }
        }
        private HorizontalScrollrectPageSwitcher PageSwitcherLeft
        {
            get { return GetComponent<HorizontalScrollrectPageSwitcher>("#leftArrow"); }
        }
        private HorizontalScrollrectPageSwitcher PageSwitcherRight
        {
            get { return GetComponent<HorizontalScrollrectPageSwitcher>("#rightArrow"); }
        }
        private HonorRewardContainerWidget HonorRewardContainer
        {
            get { return GetComponent<HonorRewardContainerWidget>("#honorRewardContainerWidget"); }
        }
        private BattleRewardWidget BattleRewardWiget
        {
            get { return GetComponent<BattleRewardWidget>("#matchRewardsInfoPanel"); }
        }
        private VideoAdButton VideoAdButton
        {
            get { return GetComponent<VideoAdButton>("#matchRewardsInfoPanel#rewards#videoAdButton"); }
        }
        private GameObject SkipAnimationButton
        {
            get { return GetGameObject("#skipAnimationButton"); }
        }

        /// <summary>
        /// SetupChestItem is registered with the data group so each item renderer gets its
        /// listeners. The closing TryShowBattleButton call leaves the battle button
        /// non-interactable, because _doneFilling is still false.
        /// </summary>
        public void Init(PostCombatMediator context)
        {
            _context = context;
            SetRoot();
            ChestContainerDataGroup.SetupItem(SetupChestItem);

            _context.PremiumSubService.OnPremiumPurchased.MapListener(OnPremiumPurchased).DisposeWith(this);
            _context.VideoAdSubService.OnVideoAdShowed.MapListener(OnVideoAdShowed).DisposeWith(this);
            _context.VideoAdSubService.OnVideoAdStateChanged.MapListener<bool>(OnVideoAdStateChanged).DisposeWith(this);

            _context.View.OnSkipAnimation.MapListener(Skip).DisposeWith(this);
            BattleRewardWiget.OnAnimationDone.MapListener(OnAnimationDone).DisposeWith(this);
            _context.SquadRejoinSubService.SquadRejoined.MapListener<bool>(OnSquadStateChanged).DisposeWith(this);

            TryShowBattleButton();
        }

        /// <summary>
        /// Resyncs the ad button with the current availability each time the tab is shown. If
        /// filling has already finished, it repeats the done handling so the skip button and battle
        /// button match that state.
        /// </summary>
        private void OnEnable()
        {
            VideoAdButton.SetActive(_context.VideoAdSubService.VideoAdButtonCanBeShown);

            if (_doneFilling)
            {
                OnDoneFilling();
            }
        }

        void OnVideoAdStateChanged(bool state)
        {
            this.VideoAdButton.SetActive(state);
        }

        /// <summary>
        /// After an ad has been watched, the button is hidden and the rewards are refilled with
        /// false, while a premium purchase refills them with true.
        /// </summary>
        void OnVideoAdShowed()
        {
            this.VideoAdButton.SetActive(false);
            BattleRewardWiget.RefillRewards(false);
        }

        private void OnPremiumPurchased()
        {
            BattleRewardWiget.RefillRewards(true);
        }

        /// <summary>
        /// Hooks up the detail and new-honor signals on each renderer, and also ties the renderer's
        /// own disposal to this widget.
        /// </summary>
        private void SetupChestItem(BattleChestContainerItemRenderer item)
        {
            item.OnOpenRewardDetails.MapListener<BattleChestInfoMessageWrapper>(OpenChestRewardDetails).DisposeWith(this);
            item.OnStateNewHonorReachedSignal.MapListener(OnStateNewHonorReached).DisposeWith(this);
            item.SetLeagueColorCollection(_context.View.LeagueColors);

            item.DisposeWith(this);
        }

        /// <summary>
        /// Rebuilds the strip from the current addition only, which may be null, whereas
        /// SetChestsData falls back to the next addition.
        /// </summary>
        public void RedrawItems()
        {
            ChestContainerDataGroup.SetData(
                BattleChestRewardMessageAdapter.Adapt(_chestStatus, _honorValue.TryGetCurrentAddition(), false));
            SetOnCurrentElement();
        }

        /// <summary>
        /// May be called more than once. The honor rewards list is filled only on the first call
        /// and skips hidden rewards. If the wrapper already has a current addition, everything is
        /// treated as already played out: acquired rewards are marked and filling is marked done.
        /// </summary>
        public void SetChestsData(BattleChestStatusMessage chestsStatus, BattleChestHonorWrapper honorValue)
        {
            BattleRewardWiget.Init(_context);
            BattleRewardWiget.FillReward(false);

            if (_chestStatus == null)
            {
                foreach (var honorReward in chestsStatus.HonorRewards)
                {
                    if (!honorReward.Hidden)
                    {
                        HonorRewardContainer.AddReward(honorReward);
                    }
                }
            }

            _honorValue = honorValue;
            _chestStatus = chestsStatus;
            var addition = _honorValue.TryGetCurrentAddition();
            if (addition != null)
            {
                MarkAllRewardsAcquired();
                OnDoneFilling();
            }
            else
            {
                // When there is no current addition yet, the next one is fetched and shown as the
                // starting step.
                addition = _honorValue.TryGetNextAddition();
            }

            ChestContainerDataGroup.SetData(
                BattleChestRewardMessageAdapter.Adapt(chestsStatus, addition, false));
            SetOnCurrentElement();
            // Both arrows page over one page per chest info message in the status.
            PageSwitcherLeft.SetPageCount(chestsStatus.BattleChestInfoMessages.Count, ScrollRect);
            PageSwitcherRight.SetPageCount(chestsStatus.BattleChestInfoMessages.Count, ScrollRect);
        }

        /// <summary>
        /// Centres the first chest whose RequiredHonor is above the current addition's FromHonor.
        /// For example, required honors 100, 200 and 300 with FromHonor 150 give index 1. When no
        /// chest is above it, FindIndex returns -1 and index 0 is used. Without a current addition
        /// nothing is moved.
        /// </summary>
        private void SetOnCurrentElement()
        {
            var progress = _honorValue.TryGetCurrentAddition();
            if (progress != null)
            {
                var targetIndex = _chestStatus.BattleChestInfoMessages
                    .FindIndex(x => x.RequiredHonor > progress.FromHonor);
                ChestContainerDataGroup.CenterOn(targetIndex < 0 ? 0 : targetIndex);
            }
        }

        public void OnVideoAdButtonClick()
        {
            OnVideoAdClick.Dispatch();
        }

        private void Skip()
        {
            // Prohibit multiple click at once
            if (_doneFilling)
            {
                return;
            }

            // Lets any later TryNextStep call go ahead without waiting for the reward animation.
            _canDoNextStep = true;
            // Marks filling done at once, so a second Skip returns at the guard above.
            OnDoneFilling();
            BattleRewardWiget.OnSkip();
            MarkAllRewardsAcquired();
            OnProgressSkipped.Dispatch();

            // Walks the remaining additions, marking each honor reward at once and collecting the
            // chest rewards for popups. The loop depends on TryGetNextAddition moving the wrapper
            // toward its last addition, and it stops before handling the addition it is on when
            // IsOnLastAddition becomes true.
            var rewards = new List<BattleChestRewardMessage>();
            while (!_honorValue.IsOnLastAddition())
            {
                var progress = _honorValue.TryGetCurrentAddition();
                if (progress != null)
                {
                    if (progress.HonorReward != null)
                    {
                        HonorRewardContainer.MarkAcquired(progress.HonorReward.RewardType);
                    }

                    if (progress.Reward != null)
                    {
                        rewards.Add(progress.Reward);
                    }

                    _honorValue.TryGetNextAddition();
                }
            }
            if (rewards.Count > 0)
            {
                ShowReward(rewards.GetEnumerator());
            }

            RedrawItems();
        }

        /// <summary>
        /// Chains the popups, with each popup's close callback showing the next one until MoveNext
        /// returns false. The enumerator is a struct passed by value, so each call carries on from
        /// where the previous copy stopped.
        /// </summary>
        private void ShowReward(List<BattleChestRewardMessage>.Enumerator rewards)
        {
            if (rewards.MoveNext())
            {
                ShowReward(rewards.Current, () => ShowReward(rewards));
            }
        }

        /// <summary>
        /// The acquired rewards go through SortReward before either popup. A limit reward gets the
        /// final chest popup, and any other reward gets the effect popup followed by the details
        /// popup, with onClose passed to whichever popup is shown last.
        /// </summary>
        private void ShowReward(BattleChestRewardMessage reward, Action onClose)
        {
            Services.Chests.ChestRewardSortingHelper.SortReward(reward.AcquiredRewards);

            if (reward.LimitReward)
            {
                FinalBattleChestPopup.Create(reward.AcquiredRewards, onClose);
            }
            else
            {
                Chest.ChestRewardEffectPopup.Show(reward)
                    .Then(() => { Chest.ChestRewardDetailsPopup.CreateBattleChestReward(reward, onClose); });
            }
        }

        /// <summary>
        /// Marks only the honor rewards that the status already flags as Acquired.
        /// </summary>
        private void MarkAllRewardsAcquired()
        {
            foreach (var reward in _chestStatus.HonorRewards)
            {
                if (reward.Acquired)
                {
                    HonorRewardContainer.MarkAcquired(reward.RewardType);
                }
            }
        }

        /// <summary>
        /// Raised by a chest renderer. It marks the current addition's honor reward. If the
        /// addition carries a chest reward, the next step waits until that popup closes, then
        /// recentres and continues; otherwise it continues at once. With no current addition it
        /// does nothing.
        /// </summary>
        private void OnStateNewHonorReached()
        {
            var addition = _honorValue.TryGetCurrentAddition();
            if (addition != null)
            {
                if (addition.HonorReward != null)
                {
                    HonorRewardContainer.MarkAcquired(addition.HonorReward.RewardType);
                }

                if (addition.Reward != null)
                {
                    ShowReward(addition.Reward, () =>
                    {
                        SetOnCurrentElement();
                        TryNextStep();
                    });
                }
                else
                {
                    TryNextStep();
                }
            }
        }

        private void OnAnimationDone()
        {
            _canDoNextStep = true;
            TryNextStep();
        }

        /// <summary>
        /// Advances to the next addition and rebuilds the strip from it. A FromHonor of 0 means the
        /// run starts again from zero honor, so the view jumps back to the first chest. When there
        /// is no next addition, filling ends.
        /// </summary>
        private void TryNextStep()
        {
            if (!_canDoNextStep)
            {
                return;
            }

            var nextAddition = _honorValue.TryGetNextAddition();
            if (nextAddition != null)
            {
                if (nextAddition.FromHonor == 0)
                {
                    ChestContainerDataGroup.CenterOn(0);
                }

                ChestContainerDataGroup.SetData(
                    BattleChestRewardMessageAdapter.Adapt(_chestStatus, nextAddition, false));
            }
            else
            {
                OnDoneFilling();
            }
        }

        /// <summary>
        /// Can run several times, from SetChestsData, Skip, TryNextStep and OnEnable; the skip
        /// button is destroyed only if it is still found.
        /// </summary>
        private void OnDoneFilling()
        {
            if (SkipAnimationButton != null)
            {
                Destroy(SkipAnimationButton);
            }
            _doneFilling = true;
            TryShowBattleButton();
        }

        private void OnSquadStateChanged(bool rejoined)
        {
            TryShowBattleButton();
        }

        /// <summary>
        /// The button becomes usable only when filling is done and no squad is active. Squad rejoin
        /// events re-evaluate it, and their rejoined flag is ignored.
        /// </summary>
        private void TryShowBattleButton()
        {
            _context.View.GoToBattleButton.SetInteractable(_doneFilling && !SquadManager.HasActiveSquad);
        }

        /// <summary>
        /// Sorts the chest contents before opening the details popup for that chest's league.
        /// </summary>
        private void OpenChestRewardDetails(BattleChestInfoMessageWrapper chestReward)
        {
            Services.Chests.ChestRewardSortingHelper.SortReward(chestReward.ChestInfo.Contents);

            Chest.ChestRewardDetailsPopup.CreateBattleChestDetails(chestReward.ChestInfo.LeagueType,
                chestReward.ChestInfo.Contents);
        }
    }
}
