/*
 * Drives a board lottery in which a dice roll moves a chip around reward cells, a completed lap
 * updates lap progress and upgrades items, and each won reward appears in a popup. OnRegister
 * wires the roll and skip buttons and sets up the widgets from the animation timeline. SetContext
 * refreshes the labels, lap progress, roll price and the chip's board from the view model.
 * OpenRequestReceived queues the received rewards and releases the dice. RewardFlow then moves the
 * chip and shows popups, and FinishRewardFlow shows whatever is still queued and restores the
 * buttons. SkipAnimations stops the running flow, snaps the chip and drains the queue the same
 * way.
 */
namespace MVCS.View.Gacha.Lottery
{
    using BattleMechs.Client.Message;
    using BattleMechs.Client.Message.Gacha.Reward;
    using Game.Core;
    using Game.Localization;
    using GameUI;
    using MVCS.Services;
    using MVCS.View.Gacha.Lottery.Widgets;
    using MVCS.View.Gacha.Lottery.Widgets.LapProgress;
    using Newtonsoft.Json.Utilities;
    using Solvovel.App.Components.Links;
    using Solvovel.App.Components.Links.Common;
    using Solvovel.App.Utils;
    using Solvovel.App.Utils.DisposableManagement;
    using Solvovel.App.Utils.Extensions;
    using RSG;
    using Scripts.Utils;
    using static Scripts.Utils.Extensions;
    using strange.extensions.signal.impl;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Zenject;
    using InjectAttribute = Zenject.InjectAttribute;

    public class MonopolyLotteryView : CardsLotteryView
    {
        #region Injects

        [Inject]
        private IScreenManager _screenManager;

        #endregion

        #region Fields

        public readonly Signal OnAnimationSkip = new Signal();

        /// <summary>
        /// Set by SetContext from the view model it is given; read for board position, lap, state
        /// and dice face.
        /// </summary>
        public MonopolyGachaContainerViewModel Model;

        /// <summary>
        /// Rewards waiting for a popup; ShowReward removes each one it shows, so anything the flow
        /// did not reach is left for CheckForSkippedRewards.
        /// </summary>
        private readonly IList<GachaRewardMessage> _receivedRewards = new List<GachaRewardMessage>();
        /// <summary>
        /// Running DoRewardFlow coroutine, kept so SkipAnimations can stop it; FinishRewardFlow
        /// clears it.
        /// </summary>
        private Coroutine _rewardFlow;
        /// <summary>
        /// True while SkipAnimations runs, so a RewardFlow started in the meantime does nothing.
        /// </summary>
        private bool _isSkipped;

        private MonopolyAnimationController AnimationController
            => _.GetComponent<MonopolyAnimationController>(LinkNode.RootKey);

        #endregion

        #region Links

        public override LuckyGachaDataGroup CardsDataGroup
            => _.RequireLinks<MonopolyGachaDataGroup>("#itemsDataGroup");

        public LapProgressWidget LapProgressWidget
            => _.RequireLinks<LapProgressWidget>("#lapProgress");

        private TextLinks StepToFinish
            => _.RequireLinks<TextLinks>("#stepToFinish");

        public StartCellWidget StartCell
            => _.RequireLinks<StartCellWidget>("#start");

        public Animator StartCellAnimator
            => _.GetComponent<Animator>("#start#item");

        public ChipWidget PositionMarker
            => _.RequireLinks<ChipWidget>("#positionMarker");

        public FadeInOutAnimation MiddleBlockAnimator
            => _.RequireLinks<FadeInOutAnimation>("#middleView");

        private WaitButtonLinks RollButton
            => _.RequireLinks<WaitButtonLinks>("#middleView#roll-button");

        private ButtonLinks SkipAnimationButton
            => _.RequireLinks<ButtonLinks>("#skip-animation-button");

        private CurrencyItemRenderer RollPrice
            => _.RequireLinks<CurrencyItemRenderer>("#middleView#roll-button#pricePanel");

        private DiceWidget DiceWidget
            => _.RequireComponent<DiceWidget>("#middleView#dice-widget");

        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();

            RollButton.OnClick
                .MapListener(() => OnItemOpen.Dispatch(null))
                .DisposeWith(this);

            SkipAnimationButton.OnClick
                .MapListener(OnAnimationSkip.Dispatch)
                .DisposeWith(this);

            LapProgressWidget
                .DisposeWith(this);

            LapProgressWidget.OnInfo
                .MapListener(OnItemInfo.Dispatch)
                .DisposeWith(this);

            LapProgressWidget.SetLapSettings(AnimationController.Timeline);

            DiceWidget
                .DisposeWith(this);

            // Init must come before any Move so the chip has its speed and step delay.
            PositionMarker.Init(AnimationController.Timeline);
            PositionMarker
                .DisposeWith(this);

            OnShow.MapListener(StartAnimations);

            GachaInfoPanel.OverrideLoclization("gacha/lucky/monopoly/renew_button");
        }

        public override void StartAnimations()
        {
            // FirstRun plays the board start-up animation; any other state resets the lap item
            // visuals and snaps the chip to the stored position.
            if (Model.CurrentState == LuckyGachaViewState.FirstRun)
            {
                UISoundsController.instance.PlaySound(UISounds.MonopolyNewMonopolyStart);

                AnimationController.StartUp();
            }
            else
            {
                LapProgressWidget.ProgressState.Items.Foreach(item => item.SetDefaultState());
                LapProgressWidget.FinishedState.Item.SetDefaultState();

                ForceUpdateCurrentPosition();
            }
        }

        public override void SetContext(GachaContainerViewModel viewModel)
        {
            base.SetContext(viewModel);

            Model = (MonopolyGachaContainerViewModel) viewModel;

            StepToFinish.Value.text = Model.StepsToEndLap.ToString();

            LapProgressWidget.SetData(Model.CurrentLap, Model.LapProgress);

            RollPrice.SetData(viewModel.OpenPrice);
            // The price panel is hidden when the price list is empty.
            RollPrice.SetVisible(viewModel.OpenPrice.Count > 0);


            // The chip's board is rebuilt on every refresh from the current cell renderers.
            PositionMarker.SetFieldItems(StartCell, CardsDataGroup.Items);
        }

        public override void OpenRequestReceived(PlayerRewardMessage receivedReward)
        {
            _receivedRewards.AddRange(receivedReward.Rewards);
            // The model derives the dice face from the received reward, and the dice widget
            // animates toward it.
            int diceValue = Model.GetNewDiceSide(receivedReward);
            DiceWidget.ReleaseAnimation(diceValue);
            SkipAnimationButton.TrySetVisible(true);
            SkipAnimationButton.Button.interactable = true;
        }

        /// <summary>
        /// Starts the roll visuals and hides the roll button, then yields a single frame; both
        /// parameters are unused, and the dice finish later, awaited in StopOnReward.
        /// </summary>
        public override IEnumerator StartGachaOpenAnimation(int rewardIndex, bool isLast)
        {
            UISoundsController.instance.PlaySound(UISounds.MonopolyDiceRoll);
            GachaInfoPanel.SetWaitState(true);
            DiceWidget.StartAnimation();
            RollButton.TrySetVisible(false);
            yield return null;
        }

        public IEnumerator SkipAnimations()
        {
            _isSkipped = true;
            // Disabling the button first blocks a second skip while this one runs.
            SkipAnimationButton.Button.interactable = false;

            _rewardFlow?.May(ApplicationContext.CoroutineRunner.Stop);

            // Jump straight to the model's field position, then refresh from the model, which also
            // rebuilds the chip's board.
            PositionMarker.ForceMove(Model.FieldPosition);
            SetContext(Model);

            yield return DiceWidget.ForceFinish();
            yield return FinishRewardFlow();

            _isSkipped = false;
        }

        public IEnumerator RewardFlow(int selectedIndex, IList<GachaRewardMessage> receivedRewards,
            GachaContainerViewModel viewModel)
        {
            if (!_isSkipped)
            {
                // The coroutine is stored so a skip can stop it partway; FinishRewardFlow runs
                // only after DoRewardFlow completes.
                yield return _rewardFlow = ApplicationContext.CoroutineRunner.Start(DoRewardFlow(selectedIndex, viewModel));
                yield return FinishRewardFlow();
            }
        }

        private IEnumerator FinishRewardFlow()
        {
            yield return CheckForSkippedRewards();

            RollButton.TrySetVisible(true);
            RollButton.Button.interactable = true;
            SkipAnimationButton.TrySetVisible(false);
            _rewardFlow = null;
        }

        private IEnumerator CheckForSkippedRewards()
        {
            if (_receivedRewards.Count > 0)
            {
                // Walk backwards because ShowReward removes by index; with two queued rewards it
                // shows index 1, then index 0.
                for (int i = _receivedRewards.Count - 1; i >= 0; i--)
                {
                    yield return ShowReward(i, Model.IsLastLapReached).AsRoutine();
                }
            }
        }

        private IEnumerator DoRewardFlow(int selectedIndex, GachaContainerViewModel viewModel)
        {
            // The chip may halt on the start cell before reaching the target; that branch
            // completes the lap first.
            yield return PositionMarker.Move(selectedIndex);

            if (PositionMarker.IsStoppedOnStart)
            {
                if (Model.IsPrevLapUpgradable)
                {
                    UISoundsController.instance.PlaySound(UISounds.MonopolyChangeLap);

                    yield return ShowUpgradeItemsAnimation(viewModel);
                }

                yield return LapProgressWidget.SetData(Model.CurrentLap, Model.LapProgress,
                    PositionMarker.IsStoppedOnStart);

                // Index 1 is shown before index 0, so removing it leaves index 0 valid for the
                // final ShowReward(0); this branch needs at least two queued rewards.
                yield return ShowReward(1, Model.IsLastLapReached).AsRoutine();

                // Refresh, which rebuilds the chip's board, and then move on from the start cell
                // to the target.
                SetContext(viewModel);

                yield return PositionMarker.Move(selectedIndex);
            }
            else
            {
                yield return LapProgressWidget.SetData(Model.CurrentLap, Model.LapProgress,
                    PositionMarker.IsStoppedOnStart);
            }

            SetContext(viewModel);

            // The reward at index 0 is always shown last, with isLastLapReached false.
            yield return ShowReward(0, false).AsRoutine();
        }

        public override IEnumerator StopOnReward(int index)
        {
            // Waits only for the dice; the index is not used.
            while (!DiceWidget.IsAnimationCompleted)
            {
                yield return null;
            }
        }

        private IPromise ShowReward(int rewardIndex, bool isLastLapReached)
        {
            // The reward leaves the queue before it is shown, so it is shown once.
            GachaRewardMessage reward = _receivedRewards[rewardIndex];
            _receivedRewards.RemoveAt(rewardIndex);

            // Resolved by the popup's callback, so callers that wait on AsRoutine wait until the
            // popup finishes.
            Promise promise = new Promise();
            GenericRewardPopup
                .Create(transform)
                .Setup(reward, isLastLapReached, () => promise.Resolve())
                .Localize(Localization.GetText("gacha/lucky/monopoly/help_final", true))
                .Show();

            return promise;
        }

        private IEnumerator ShowUpgradeItemsAnimation(GachaContainerViewModel viewModel)
        {
            // Upgrades each cell in order, pausing after each one and once more at the end;
            // viewModel.Rewards needs at least as many entries as there are cells.
            for (int i = 0; i < CardsDataGroup.Items.Count; i++)
            {
                MonopolyGachaItemRenderer item = (MonopolyGachaItemRenderer) CardsDataGroup.Items[i];
                item.UpdateReward(viewModel.Rewards[i]);
                yield return new WaitForSeconds(AnimationController.Timeline.ItemUpgradeDuration);
            }

            yield return new WaitForSeconds(AnimationController.Timeline.ItemUpgradeDuration);
        }

        public void ForceUpdateCurrentPosition()
        {
            int index;
            // FirstRun maps to -1, which ForceMove turns into the start cell; Run uses the model's
            // field position; any other state throws.
            switch (Model.CurrentState)
            {
                case LuckyGachaViewState.FirstRun:
                    index = -1;
                    break;

                case LuckyGachaViewState.Run:
                    index = Model.FieldPosition;
                    break;

                default:
                    throw new NotSupportedException("Unsupported state for monopoly lottery: " + Model.CurrentState);
            }

            PositionMarker.ForceMove(index);
        }

        public override IEnumerator DoStartResetAnimation()
        {
            UISoundsController.instance.PlaySound(UISounds.MonopolyResetField);

            // Put the chip on the start cell before the reset animation plays.
            PositionMarker.ForceMove(-1);

            yield return AnimationController.StartReset();

            // The loading splash stays up until DoEndResetAnimation hides it.
            _screenManager.ChangeLoadingSplashVisibility(true);
        }

        public override IEnumerator DoEndResetAnimation()
        {
            _screenManager.ChangeLoadingSplashVisibility(false);

            yield return AnimationController.EndReset();

            SkipAnimationButton.Button.interactable = true;
            RollButton.Button.interactable = true;
        }

        /// <summary>
        /// Empty override, so calls have no effect on this board.
        /// </summary>
        public override void SetExcludeCount(int current, int total)
        {
        }

        public override void SetRemaining(List<LuckyGachaRewardData> remainingItems, int itemsCount)
        {
        }
    }
}
