/*
 * Card-lottery screen part: it looks up its buttons, card items and widgets by link name, forwards
 * their events through its public signals, renders a GachaContainerViewModel in SetContext, and
 * exposes coroutines for the shuffle, reset and card-open animations that the caller yields
 * through. The interaction lock is state shared by these coroutines: PlayShuffleAnimation and
 * DoStartResetAnimation switch it on, while SwapBackAnimation and OnRemove switch it off. A
 * separate blink coroutine makes a random available card shine at random intervals until
 * StopBlinking is called. Update redraws the countdown every frame from the end time stored by
 * SetContext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Game.Localization;
using Game.Mail;
using MVCS.View.Gacha.Lottery.Widgets;
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace MVCS.View.Gacha.Lottery
{
    public class CardsLotteryView : global::GameUI.ScreenPartView
    {
        [SerializeField]
        private float _initialFlipDuration = 1f;

        [SerializeField]
        private float _shuffleCardsDuration = 2.5f;

        /// <summary>
        /// Wait after cards flip face up, used by both SwapBackAnimation and DoEndResetAnimation.
        /// </summary>
        [SerializeField]
        private float _swapExludedBackDuraton = 0.5f;

        [SerializeField]
        protected float _markReceivedDuration = 0.5f;

        [SerializeField]
        protected float _minGachaOpenDuration = 1f;

        [SerializeField]
        protected float _rewardOpenDuration = 0.5f;

        [Header("Card shine animation:")]
        [SerializeField]
        private float _minBlinkDuration = 2f;

        /// <summary>
        /// Upper bound for the random pause between blinks; with 2 and 6 each pause falls between 2
        /// and 6 seconds.
        /// </summary>
        [SerializeField]
        private float _maxBlinkDuration = 6f;

        [Header("Shard Progress:")]
        [SerializeField]
        private float _increaseProgressAnimationDuratrion = 0.7f;

        /// <summary>
        /// Hashed once and reused by both shuffle sequences when playing the cards animator state.
        /// </summary>
        private static readonly int ShuffleCardsAnimation = Animator.StringToHash("CardPositionChange");

        /// <summary>
        /// Compared with ServerTimeUtils.currentServerTime in Update, where the difference is
        /// divided by 1000 before it is formatted as seconds.
        /// </summary>
        private long _endTime;
        /// <summary>
        /// Localized format string loaded in OnRegister; Update inserts the formatted remaining
        /// time into it.
        /// </summary>
        private string _remainingTimeString;

        private Coroutine _blinkRoutine;
        /// <summary>
        /// Nothing sets this back to true, so after StopBlinking, TryStartBlinking no longer starts
        /// the loop for the rest of this view's life.
        /// </summary>
        private bool _isBlinkable = true;

        /// <summary>
        /// Outward events that the view raises; listeners subscribe to these signals instead of to
        /// the individual widgets.
        /// </summary>
        [HideInInspector] public readonly Signal OnBuyCurrency = new Signal();
        [HideInInspector] public readonly Signal OnBack = new Signal();
        [HideInInspector] public readonly Signal OnStartGacha = new Signal();
        [HideInInspector] public readonly Signal OnResetGacha = new Signal();
        [HideInInspector] public readonly Signal<string> OnItemExcludeChanged = new Signal<string>();
        [HideInInspector] public readonly Signal<string> OnItemOpen = new Signal<string>();
        [HideInInspector] public readonly Signal<ContentItemInfo> OnItemInfo = new Signal<ContentItemInfo>();

        /// <summary>
        /// Each of these properties resolves its link by name on every access; none of them caches
        /// the result.
        /// </summary>
        public virtual LuckyGachaDataGroup CardsDataGroup
        {
            get { return _.RequireLinks<LuckyGachaDataGroup>("#itemsDataGroup"); }
        }

        private Animator CardsAnimator
        {
            get { return _.GetComponent<Animator>("#itemsDataGroup"); }
        }

        private GameObject InteractionLocker
        {
            get { return _.GetGameObject("#interactionLocker"); }
        }

        private Text ActionLabel
        {
            get { return _.GetComponent<Text>("#actionInfoLabel"); }
        }

        private CurrencyItemRenderer OpenPrice
        {
            get { return _.RequireLinks<CurrencyItemRenderer>("#openPrice"); }
        }

        private ButtonLinks BackButton
        {
            get { return _.RequireLinks<ButtonLinks>("#backButton"); }
        }

        private CurrencyCountButton BuyCurrencyButton
        {
            get { return _.RequireLinks<CurrencyCountButton>("#buyCurrencyButton"); }
        }

        private ExcludeWidgetLinks ExcludeWidget
        {
            get { return _.RequireLinks<ExcludeWidgetLinks>("#excludeWidget"); }
        }

        private RemainingRewardsWidget RemainingRewards
        {
            // Resolved from the same "#gameState" link as InGameStateVisibilityAnimation below.
            get { return _.RequireLinks<RemainingRewardsWidget>("#gameState"); }
        }

        private FadeInOutAnimation InGameStateVisibilityAnimation
        {
            get { return _.RequireLinks<FadeInOutAnimation>("#gameState"); }
        }

        protected GachaInfoPanel GachaInfoPanel
        {
            get { return _.RequireLinks<GachaInfoPanel>("#resetInfoPanel"); }
        }

        private Text TimerText
        {
            get { return _.GetComponent<Text>("#timer"); }
        }

        private Text GachaContainerName
        {
            get { return _.GetComponent<Text>("#gachaContaInerName"); }
        }

        private ShardProgressLinks ShardProgress
        {
            get { return _.RequireLinks<ShardProgressLinks>("#shardProgress"); }
        }

        /// <summary>
        /// Every subscription is passed to DisposeWith(this), which ties it to the view's lifetime.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();

            _remainingTimeString = Localization.GetText("gacha/lucky/end_time");

            BackButton.OnClick.MapListener(OnBack.Dispatch)
                .DisposeWith(this);
            
            BuyCurrencyButton.OnClick.MapListener(OnBuyCurrency.Dispatch)
                .DisposeWith(this);
            
            // Only this widget and RemainingRewards and ShardProgress are null-checked here; the
            // other links are used directly.
            if (ExcludeWidget != null)
                ExcludeWidget.OnStartGacha.MapListener(OnStartGacha.Dispatch)
                    .DisposeWith(this);

            GachaInfoPanel.OnReset.MapListener(OnResetGacha.Dispatch)
                .DisposeWith(this);

            GachaInfoPanel.DisposeWith(this);

            // Registers SetupCardItem as the per-item setup callback for cards the data group
            // creates.
            CardsDataGroup.SetupItem(SetupCardItem);

            // The input blocker starts hidden and is only shown through SetInteractionLock.
            InteractionLocker.TrySetActive(false);

            if (RemainingRewards != null)
            {
                RemainingRewards.DisposeWith(this);

                RemainingRewards.List.May(x => x.SetupItem(SetupRemainingReawrdsItem));
            }

            if (ShardProgress != null)
            {
                ShardProgress.DisposeWith(this);

                ShardProgress.SetAnimationTime(_increaseProgressAnimationDuratrion);
                ShardProgress.OnInfoClick.MapListener(OnItemInfo.Dispatch).DisposeWith(this);
            }
        }
		
        /// <summary>
        /// Resets every card's animation when the component is disabled.
        /// </summary>
        private void OnDisable()
        {
            CardsDataGroup.Items.ForEach(x => x.ResetAnimation());
        }

        private void SetupRemainingReawrdsItem(GachaRewardItem item)
        {
            item.OnInfo.MapListener(OnItemInfo.Dispatch)
                .DisposeWith(this);
        }

        /// <summary>
        /// Forwards each card's exclude, open and info events to the view's signals, and disposes
        /// the card together with the view.
        /// </summary>
        private void SetupCardItem(LotteryGachaRewardItem item)
        {
            item.OnItemExclude.MapListener(OnItemExcludeChanged.Dispatch).DisposeWith(this);
            item.OnItemOpen.MapListener(OnItemOpen.Dispatch).DisposeWith(this);
            item.OnItemInfo.MapListener(OnItemInfo.Dispatch).DisposeWith(this);
            item.DisposeWith(this);
        }

        /// <summary>
        /// Applies a view model: name, buy button, cards, widget visibility and info panel, then
        /// state-specific text, price and counts. States other than ExcludeItems, FirstRun and Run
        /// get only the shared part.
        /// </summary>
        public virtual void SetContext(GachaContainerViewModel viewModel)
        {
            var state = viewModel.CurrentState;

            _endTime = viewModel.EndTime;

            GachaContainerName.TrySetText(Localization.GetText(viewModel.ContainerName));
            BuyCurrencyButton.SetCurreny(viewModel.OpenPrice);
            var buyCurrencyLabel = resolveBuyCurrencyLabel(viewModel.OpenPrice.CurrencyType);
            BuyCurrencyButton.Label.TrySetText(Localization.GetText(buyCurrencyLabel));
            CardsDataGroup.SetData(viewModel.Rewards);
            ExcludeWidget.TrySetVisible(state == LuckyGachaViewState.ExcludeItems);
            InGameStateVisibilityAnimation.TrySetVisible(state == LuckyGachaViewState.FirstRun ||
                                                         state == LuckyGachaViewState.Run);

            // A first run with ExcludeCount 0 has nothing to exclude, so the info panel is shown
            // the ExcludeItems state while the exclude widget stays hidden and the game-state
            // group stays visible.
            var effectiveState = state;
            if (effectiveState == LuckyGachaViewState.FirstRun && viewModel.ExcludeCount == 0)
            {
                effectiveState = LuckyGachaViewState.ExcludeItems;
            }
            GachaInfoPanel.SetState(effectiveState, viewModel.IsMainReceived, viewModel.ViewType);
            // The open price is activated in every state except ExcludeItems.
            OpenPrice.ActivateState(!(state == LuckyGachaViewState.ExcludeItems), viewModel.OpenPrice);

            switch (state)
            {
                case LuckyGachaViewState.ExcludeItems:
                    // ExcludeCount of zero or less selects the all-rewards prompt; any positive
                    // count selects the exclude-cards prompt.
                    var actionText = viewModel.ExcludeCount <= 0 ? "gacha/lucky/action_all_rewards" : "gacha/lucky/action_exclude_cards";
                    ActionLabel.TrySetText(Localization.GetText(actionText, false));
                    SetExcludeCount(viewModel.NumExcluded, viewModel.ExcludeCount);
                    break;
                case LuckyGachaViewState.FirstRun:
                case LuckyGachaViewState.Run:
                    ActionLabel.TrySetText(Localization.GetText("gacha/lucky/action_choose_card", false));
                    GachaInfoPanel.SetPrice(viewModel.ResetPrice);
                    // The total passed on is the cards not excluded: 12 rewards with ExcludeCount
                    // 3 gives 9.
                    SetRemaining(viewModel.RemainingItems, viewModel.Rewards.Count - viewModel.ExcludeCount);
                    break;
            }

            if (ShardProgress != null)
                ShardProgress.ActivateState(viewModel.MainShardRewardInfo);
        }

        /// <summary>
        /// Maps the open price currency to a localization key: "ROYALE_TOKEN" gives
        /// "buy_tokens_button", and every other type falls back to "Buy".
        /// </summary>
        private string resolveBuyCurrencyLabel(Price.CurrencyType openPriceCurrencyType)
        {
            switch (openPriceCurrencyType.TypeId)
            {
                case "ROYALE_TOKEN":
                    return "buy_tokens_button";
                default:
                    return "Buy";
            }
        }

        /// <summary>
        /// Stops any running blink loop first, so repeated calls leave at most one loop started by
        /// this method.
        /// </summary>
        public void TryStartBlinking()
        {
            _blinkRoutine.May(ApplicationContext.CoroutineRunner.Stop);

            if (_isBlinkable)
            {
                _blinkRoutine = ApplicationContext.CoroutineRunner.Start(DoStartBlinking());
            }
        }

        /// <summary>
        /// Stops blinking and releases the lock so the resource and back-button lock messages are
        /// sent again with unlocked values.
        /// </summary>
        protected override void OnRemove()
        {
            base.OnRemove();
            _blinkRoutine.May(ApplicationContext.CoroutineRunner.Stop);
            SetInteractionLock(false);
        }

        public void StopBlinking()
        {
            _isBlinkable = false;
            _blinkRoutine.May(ApplicationContext.CoroutineRunner.Stop);
        }

        /// <summary>
        /// The flag is checked before each random pause, so StopBlinking ends the loop even if it
        /// has not been stopped directly.
        /// </summary>
        private IEnumerator DoStartBlinking()
        {
            while (_isBlinkable)
            {
                float waitTime = UnityEngine.Random.Range(_minBlinkDuration, _maxBlinkDuration);
                yield return new WaitForSeconds(waitTime);
                BlinkRandomItem();
            }
        }

        /// <summary>
        /// Only cards whose status is "AVAILABLE" are candidates for the blink.
        /// </summary>
        private void BlinkRandomItem()
        {
            var availableItems = CardsDataGroup.Items.Filter(x => x.Data.Status == "AVAILABLE");
            var randomItem = availableItems.GetRandomWithSeed();
            randomItem.May(x => x.Blink());
        }

        public void UpdateShardProgress(ShardRewardInfo shardInfo)
        {
            if (ShardProgress != null)
                ShardProgress.ActivateState(shardInfo);
        }

        /// <summary>
        /// Finds the card whose data has the same message Id as the given data and replaces its
        /// data.
        /// </summary>
        public void UpdateReward(LuckyGachaRewardData item)
        {
            var rewardItem = CardsDataGroup.GetItem(x => x.Data.Message.Id == item.Message.Id);
            rewardItem.May(x => x.SetData(item));
        }

        /// <summary>
        /// Index-based variant: GetSafe picks the card at selectedIndex in display order.
        /// </summary>
        public void UpdateReward(int selectedIndex, LuckyGachaRewardData receivedReward)
        {
            var rewardItem = CardsDataGroup.Items.GetSafe(selectedIndex);
            rewardItem.May(x => x.SetData(receivedReward));
        }

        public virtual void SetExcludeCount(int current, int total)
        {
            ExcludeWidget.SetCount(current, total);
        }

        /// <summary>
        /// Redraws the countdown from server time; once the end time has passed, the text is no
        /// longer updated and keeps its last value.
        /// </summary>
        protected virtual void Update()
        {
            var now = ServerTimeUtils.currentServerTime;
            // The difference is divided by 1000 before use as seconds, e.g. 90500 gives 90.
            var remainingTime = (_endTime - now) / 1000;
            var hasRemainingTime = remainingTime >= 0;

            if (hasRemainingTime)
            {
                var time = UIUtils.GetStringForSeconds(remainingTime);
                var text = string.Format(_remainingTimeString, time);
                TimerText.TrySetText(text);
            }
        }

        public virtual void SetRemaining(List<LuckyGachaRewardData> remainingItems, int itemsCount)
        {
            if (RemainingRewards != null)
                RemainingRewards.SetRewards(remainingItems, itemsCount);
        }

        /// <summary>
        /// Shows or hides the input blocker and mails two messages: the resource lock gets
        /// isLocked, the back-button message gets its negation.
        /// </summary>
        public void SetInteractionLock(bool isLocked)
        {
            InteractionLocker.TrySetActive(isLocked);
            MailMessenger.AddMessageToInbox(new LockResourceMailMessage(isLocked));
            MailMessenger.AddMessageToInbox(new LockBackButtonMessage(!isLocked));
        }

        /// <summary>
        /// Shuffle sequence: sound, lock, hide exclude widget and info panel, flip every card face
        /// down, wait, play the shuffle state, wait again, then show prices. The lock stays on;
        /// SwapBackAnimation releases it.
        /// </summary>
        public IEnumerator PlayShuffleAnimation()
        {
            UISoundsController.instance.PlaySound(UISounds.LotteryCardShuffle);
            SetInteractionLock(true);
            ExcludeWidget.VisibilityAnimation.AnimateVisibility(false);
            GachaInfoPanel.VisibilityAnimation.AnimateVisibility(false);
            CardsDataGroup.Items.ForEach(x => x.FlipBack());
            yield return new WaitForSeconds(_initialFlipDuration);
            CardsAnimator.Play(ShuffleCardsAnimation);
            yield return new WaitForSeconds(_shuffleCardsDuration);
            // Only cards still marked "AVAILABLE" show their price after the shuffle.
            CardsDataGroup.Items.ForEach(x =>
                (x.Data.Status == "AVAILABLE").May(x.ShowPrice));
        }

        /// <summary>
        /// Brings the game-state group and info panel back, turns the non-available cards face up
        /// again, waits, and then unlocks input.
        /// </summary>
        public IEnumerator SwapBackAnimation()
        {
            InGameStateVisibilityAnimation.AnimateVisibility(true);
            GachaInfoPanel.VisibilityAnimation.AnimateVisibility(true);
            CardsDataGroup.Items.ForEach(x =>
                (x.Data.Status != "AVAILABLE").May(x.FlipOpen));
            yield return new WaitForSeconds(_swapExludedBackDuraton);
            SetInteractionLock(false);
        }

        /// <summary>
        /// Reset start: lock, hide the game-state group and info panel, hide every price, flip the
        /// non-available cards face down, then run the same flip wait and shuffle as
        /// PlayShuffleAnimation.
        /// </summary>
        public virtual IEnumerator DoStartResetAnimation()
        {
            UISoundsController.instance.PlaySound(UISounds.LotteryCardShuffle);
            SetInteractionLock(true);
            InGameStateVisibilityAnimation.AnimateVisibility(false);
            GachaInfoPanel.VisibilityAnimation.AnimateVisibility(false);
            CardsDataGroup.Items.ForEach(x => x.HidePrice());
            CardsDataGroup.Items.ForEach(x=>
                (x.Data.Status != "AVAILABLE").May(x.FlipBack));

            yield return new WaitForSeconds(_initialFlipDuration);
            CardsAnimator.Play(ShuffleCardsAnimation);
            yield return new WaitForSeconds(_shuffleCardsDuration);
        }

        /// <summary>
        /// Reset end: shows the exclude widget and info panel again and flips all cards face up;
        /// this method does not release the interaction lock.
        /// </summary>
        public virtual IEnumerator DoEndResetAnimation()
        {
            ExcludeWidget.VisibilityAnimation.AnimateVisibility(true);
            GachaInfoPanel.VisibilityAnimation.AnimateVisibility(true);
            CardsDataGroup.Items.ForEach(x => x.FlipOpen());
            yield return new WaitForSeconds(_swapExludedBackDuraton);
        }

        /// <summary>
        /// Puts the info panel into its wait state, which OpenAnimationComplete clears, then starts
        /// the card's open animation and waits the minimum open time.
        /// </summary>
        public virtual IEnumerator StartGachaOpenAnimation(int rewardIndex, bool isLast)
        {
            UISoundsController.instance.PlaySound(UISounds.LotteryCardOpened);
            GachaInfoPanel.SetWaitState(true);
            var item = CardsDataGroup.Items.GetSafe(rewardIndex);
            item.May(x => x.StartOpen());
            yield return new WaitForSeconds(_minGachaOpenDuration);
        }

        /// <summary>
        /// Hides the card's price before revealing its reward, then waits for the reveal.
        /// </summary>
        public virtual IEnumerator FinishGachaOpenAnimation(int rewardIndex)
        {
            var item = CardsDataGroup.Items.GetSafe(rewardIndex);
            item.May(x => x.HidePrice());
            item.May(x => x.OpenReward());
            yield return new WaitForSeconds(_rewardOpenDuration);
        }

        public virtual IEnumerator MarkRewardAsReceivedAnimation(int rewardIndex)
        {
            // The indexer is used directly, so rewardIndex must be within the card list here.
            CardsDataGroup.Items[rewardIndex].MarkReceived();
            yield return new WaitForSeconds(_markReceivedDuration);
        }

        /// <summary>
        /// Default does nothing beyond yielding one frame; derived views can override it.
        /// </summary>
        public virtual IEnumerator StopOnReward(int index)
        {
            yield return null;
        }

        /// <summary>
        /// Empty hook for derived views.
        /// </summary>
        public virtual void OpenRequestReceived(PlayerRewardMessage receivedReward)
        {
        }

		/// <summary>
		/// Empty hook for derived views.
		/// </summary>
		public virtual void StartAnimations()
		{
		}

        /// <summary>
        /// Ends the info panel wait state begun in StartGachaOpenAnimation.
        /// </summary>
        public void OpenAnimationComplete()
        {
            GachaInfoPanel.SetWaitState(false);
        }
    }
}
