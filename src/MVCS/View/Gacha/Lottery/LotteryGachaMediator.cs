/*
 * Mediates a lottery gacha screen. It wires the view's button signals to handlers, builds the view
 * model for the injected container, and runs each action as a chained promise of view animations
 * and server calls. An open runs the open animation alongside the server spin, then swaps in the
 * container the server returns and plays the reward sequence. A reset is either local, before any
 * reward has dropped, or confirmed through a popup. _isAnimated and _isShouldClose hold off
 * exiting until the running animation chain calls FinishAnimations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using GameUI;
using Game.Localization;
using Game.Mail;
using MVCS.Controller;
using MVCS.Model;
using MVCS.Services;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using MVCS.Services.Player;
using MVCS.View.Gacha.Popup.Reset;
using Newtonsoft.Json.Utilities;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using static Price;
using RSG;
using Scripts.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Gacha.Lottery
{
    /// <summary>
    /// Mediator for Lottery gacha. Controls open animations of new type of Gachas (lottery and reel).
    /// Also controls all buttons. 
    /// </summary>
    public class LotteryGachaMediator : IMediator, IMailSubscriber<FestivalUpdatedMailMessage>
    {
        private const string AnalitycsTag = "lottery";

        [Inject]
        protected CardsLotteryView _view;

        [Inject]
        private IScreenManager _screenManager;

        [Inject]
        private LuckyHappening _happening;

        [Inject(Id = LuckyHappeningKeys.LuckyContainer)]
        private GachaContainerSettings _container;

        [Inject]
        private IGachaResource _gachaResource;

        [Inject]
        private IWalletService _wallet;

        [Inject]
        private BuyCurrencySignal _buyCurrencySignal;

        [Inject]
        private UpdateEquipmentSignal _updateEquipment;

        [Inject]
        private UpdateLastViewedLotterySignal _updateLastViewedLottery;

        [Inject]
        private GachaResetSignal _onGachaReset;

        [Inject]
        private RequireFetchHappenings _onRequireFetchHappenings;

        [Inject]
        private GachaViewModelFactory _gachaViewModelFactory;
        
        /// <summary>
        /// Created in OnRegister and reused. UpdateContainerInfo only rebinds it to a new
        /// container.
        /// </summary>
        protected GachaContainerViewModel _viewModel;

        /// <summary>
        /// Set by RequestSpinReward and read by every later step of ShowReceivedReward.
        /// </summary>
        protected PlayerRewardMessage _receivedReward;

        private bool _isAnimated;
        private bool _isShouldClose;

        /// <summary>
        /// Taken before the spin, because the container returned by the server changes the statuses
        /// IsLastReward counts.
        /// </summary>
        protected bool _isLastReward;
        /// <summary>
        /// Can be -1 when the clicked id is not found among the rewards. ShowReceivedReward then
        /// looks it up again by the received reward id.
        /// </summary>
        protected int _selectedIndex;

        public virtual void OnRegister()
        {
            // Each listener is disposed together with the view, so OnRemove can release all of
            // them at once.
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener<GachaContainerSettings>(_onGachaReset, GachaResetHandler), _view);
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener(_view.OnBack, BackButtonClickHandler), _view);
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener(_view.OnBuyCurrency, () =>
            {
                BuyCurrencyHandler(_viewModel.OpenPrice.CurrencyType);
            }), _view);
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener<string>(_view.OnItemExcludeChanged, ItemExcludeChangedHandler), _view);
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener<string>(_view.OnItemOpen, OpenItemHandler), _view);
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener<ContentItemInfo>(_view.OnItemInfo, InfoItemHandler), _view);
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener(_view.OnStartGacha, StartGachaHandler), _view);
            DisposeSyntax.DisposeWith(SignalExtensions.MapListener(_view.OnResetGacha, ResetGachaHandler), _view);

            // The factory chooses the class from the container's view type and throws for an
            // unknown type.
            _viewModel = _gachaViewModelFactory.Create(_container.GachaViewType);
            _viewModel.SetGachaContainer(_container, _happening.Settings);

            // The currency panel update waits 0.1 seconds and is cancelled if the view is disposed
            // first.
            DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(WaitALittle()), _view).Done(UpdateCurrencyPanels);

            _view.SetContext(_viewModel);
            MailMessenger.Subscribe<FestivalUpdatedMailMessage>(this);
            _view.TryStartBlinking();
        }

        protected virtual void BackButtonClickHandler()
        {
            Exit();
        }

        /// <summary>
        /// After the short delay the container update runs right after the reset animation starts.
        /// Because the rebind inside RunResetAnimation waits for DoStartResetAnimation, the view
        /// shows the new container.
        /// </summary>
        private void GachaResetHandler(GachaContainerSettings overrideContainer)
        {
            DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(WaitALittle()), _view).Done(() =>
            {
                RunResetAnimation();
                UpdateContainerInfo(overrideContainer);
            });
        }

        private IEnumerator WaitALittle()
        {
            yield return new WaitForSeconds(0.1f);
        }

        private void InfoItemHandler(ContentItemInfo message)
        {
            if (message == null)
                return;

            switch (message.Type)
            {
                case "EQUIP":
                case "MECH":
                    IHaveCommonInfo itemInfo = LocalizationUtils.GetInfoDialogData(message.Id);
                    UniversalPopup.CreateSimple(itemInfo.Name, itemInfo.Description, null);
                    break;

                case "SHARD":
                    IHaveCommonInfo shardInfo = LocalizationUtils.GetShardInfoDialogData(message.Id);
                    if (shardInfo != null)
                        UniversalPopup.CreateSimple(shardInfo.Name, shardInfo.Description, null);
                    break;
            }
        }

        /// <summary>
        /// The open goes ahead only when CheckEnoughMoney resolves. The price of the current
        /// container is checked here, while DoOpenReward withdraws the view model's price.
        /// </summary>
        private void OpenItemHandler(string itemId)
        {
            _view.StopBlinking();
            _wallet.CheckEnoughMoney(_container.OpenPrice, true).Done(() =>
            {
                DoOpenReward(itemId);
            });
        }

        /// <summary>
        /// Interaction stays locked from here until ShowReceivedReward or RequestFail releases it.
        /// The open animation and the server request run in parallel, and the container update
        /// waits for both.
        /// </summary>
        private void DoOpenReward(string itemId)
        {
            _selectedIndex = _viewModel.Rewards.FindIndex(x => x.Message.Id == itemId);
            _isLastReward = _viewModel.IsLastReward;
            _isAnimated = true;
            _view.SetInteractionLock(true);
            _wallet.Withdraw(_viewModel.OpenPrice);

            Promise.All(new IPromise[]
                {
                    DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.StartGachaOpenAnimation(_selectedIndex, _isLastReward)), _view),
                    RequestSpinReward(itemId)
                })
                .Then(() =>
                {
                    UpdateContainerInfo(_receivedReward.OverrideContainer);
                })
                .Then(() => { ShowReceivedReward(); })
                .Catch(RequestFail)
                .Done();
        }

        /// <summary>
        /// Only in FirstRun is a list of excluded ids sent, otherwise null. The final Then turns
        /// the result into a plain promise so it fits Promise.All.
        /// </summary>
        private IPromise RequestSpinReward(string itemId)
        {
            return DisposeSyntax.CancelWith(_happening.Spin(itemId, _container.Id, _viewModel.GetFirstExcludedItems()), _view)
                .Then<PlayerRewardMessage>(x => _receivedReward = x)
                .Then(x =>
                {
                    _view.OpenRequestReceived(_receivedReward);
                })
                .Then(x => Promise.Resolved());
        }

        /// <summary>
        /// Each step waits for the previous one. The wallet is applied only after the popups and
        /// the received-marking animation. On the last reward the lock stays on, and the reset
        /// animation started by CheckForResetLottery releases it when it ends.
        /// </summary>
        protected virtual void ShowReceivedReward()
        {
            string rewardId = _receivedReward.Rewards[0].Id;
            if (_selectedIndex == -1)
                _selectedIndex = _viewModel.Rewards.FindIndex(x => x.Message.Id == rewardId);

            DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.StopOnReward(_selectedIndex)), _view)
                .Then(() => { UpdateView(); })
                .Then(() => DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.FinishGachaOpenAnimation(_selectedIndex)), _view))
                .Then(() => { TryApplyShardReward(); })
                .Then(() => DisposeSyntax.CancelWith(ShowRewardPopup(_receivedReward.Rewards, _isLastReward), _view))
                .Then(() => DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.MarkRewardAsReceivedAnimation(_selectedIndex)), _view))
                .Then(() => { MenuContext.Wallet.Apply(_receivedReward); })
                .Then(() => { _view.UpdateShardProgress(_viewModel.MainShardRewardInfo); })
                .Then(() => { CheckForResetLottery(); })
                .Then(() => { _view.SetInteractionLock(_isLastReward); })
                .Then(() => { _view.OpenAnimationComplete(); })
                .Then(() => { FinishAnimations(); });
        }

        /// <summary>
        /// Shards is cleared after it is applied, so any later read of _receivedReward.Shards
        /// returns null.
        /// </summary>
        protected void TryApplyShardReward()
        {
            Scripts.Utils.Extensions.Foreach(_receivedReward.Rewards, item =>
            {
                if (item.ContentItemInfo.Type == "SHARD")
                {
                    MenuContext.Wallet.ApplyServerDataForShards(_receivedReward.Shards);
                    _receivedReward.Shards = null;
                }
            });
        }

        /// <summary>
        /// Builds one deferred popup per reward and shows them one after another. For example, two
        /// rewards show popup one, wait for its close callback, then show popup two. rewardToShow
        /// is declared inside the loop so each closure keeps its own reward.
        /// </summary>
        protected virtual IPromise ShowRewardPopup(Collection<GachaRewardMessage> receivedRewardRewards, bool isLastReward)
        {
            var popups = new List<Func<IPromise>>();
            for (int i = 0; i < receivedRewardRewards.Count; i++)
            {
                GachaRewardMessage rewardToShow = receivedRewardRewards[i];
                popups.Add(() =>
                {
                    var promise = new Promise();
                    GenericRewardPopup.Create(_view.transform)
                        .Setup(rewardToShow, isLastReward, () => { promise.Resolve(); })
                        .Localize(Localization.GetText("events/general/reward_text_renew", true))
                        .Show();
                    return promise;
                });
            }
            return Promise.Sequence(popups);
        }

        /// <summary>
        /// Carries out an exit that was requested while an animation was running.
        /// </summary>
        protected void FinishAnimations()
        {
            _isAnimated = false;
            if (_isShouldClose)
                Exit();
        }

        protected void CheckForResetLottery()
        {
            if (_isLastReward)
                RunResetAnimation();
        }

        /// <summary>
        /// For the last reward only its slot is redrawn as DROPPED, because the board is about to
        /// reset. Otherwise the whole view is rebound to the updated view model.
        /// </summary>
        protected void UpdateView()
        {
            if (_isLastReward)
            {
                _view.UpdateReward(_selectedIndex, new LuckyGachaRewardData
                {
                    Message = _receivedReward.Rewards[0],
                    OverrideStatus = "DROPPED"
                });
            }
            else
            {
                _view.SetContext(_viewModel);
            }
        }

        /// <summary>
        /// In FirstRun nothing has dropped yet, so the reset happens locally with no popup. In Run
        /// the player confirms through a popup. In ExcludeItems the button does nothing.
        /// </summary>
        private void ResetGachaHandler()
        {
            _view.StopBlinking();
            switch (_viewModel.CurrentState)
            {
                case LuckyGachaViewState.FirstRun:
                    _viewModel.ResetGachaFirstRun();
                    RunResetAnimation();
                    break;

                case LuckyGachaViewState.Run:
                    ShowResetPopup();
                    break;
            }
        }

        protected virtual void ShowResetPopup()
        {
            ResetGachaPopup.Create().SetupLocalizations(
                Localization.GetText("gacha/lucky/reset_popup_title", true),
                Localization.GetText("gacha/lucky/reset_popup_description", false),
                Localization.GetText("gacha/reset", true));
        }

        /// <summary>
        /// The field is replaced as well, so later spins and OnRemove use the new container's id.
        /// </summary>
        private void UpdateContainerInfo(GachaContainerSettings container)
        {
            _container = container;
            _viewModel.SetGachaContainer(container, _happening.Settings);
            UpdateCurrencyPanels();
        }

        private void UpdateCurrencyPanels()
        {
            // The panel shows only the currency of the current open price.
            MailMessenger.AddMessageToInbox(new SetupGenericCurrenciesPanelMailMessage(true, new CurrencyType[] { _viewModel.OpenPrice.CurrencyType }));
        }

        /// <summary>
        /// The view is rebound between the two halves of the animation, so the new contents appear
        /// while the board is hidden.
        /// </summary>
        private void RunResetAnimation()
        {
            _isAnimated = true;
            _view.SetInteractionLock(true);
            DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.DoStartResetAnimation()), _view)
                .Then(() => { _view.SetContext(_viewModel); })
                .Then(() => DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.DoEndResetAnimation()), _view))
                .Then(() => { _view.SetInteractionLock(false); })
                .Then(() => { FinishAnimations(); });
        }

        /// <summary>
        /// The state changes before the shuffle, and the view is rebound to FirstRun in the middle
        /// of the animation.
        /// </summary>
        private void StartGachaHandler()
        {
            _view.StopBlinking();
            _viewModel.StartGacha();
            _isAnimated = true;
            DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.PlayShuffleAnimation()), _view)
                .Then(() => { _view.SetContext(_viewModel); })
                .Then(() => DisposeSyntax.CancelWith(CoroutineUtils.AsPromise(_view.SwapBackAnimation()), _view))
                .Then(() => { FinishAnimations(); });
        }

        /// <summary>
        /// The exclude counter is refreshed after every click, including clicks that MarkExclude
        /// left unchanged.
        /// </summary>
        private void ItemExcludeChangedHandler(string itemId)
        {
            _view.StopBlinking();
            LuckyGachaRewardData rewardData = _viewModel.MarkExclude(itemId);
            _view.UpdateReward(rewardData);
            _view.SetExcludeCount(_viewModel.NumExcluded, _viewModel.ExcludeCount);
        }

        protected virtual void BuyCurrencyHandler(CurrencyType priceCurrencyType)
        {
            _buyCurrencySignal.Dispatch(priceCurrencyType, "lottery/buy-button");
        }

        /// <summary>
        /// Signals that happenings should be fetched again and records this container as the last
        /// lottery viewed, before listeners are released.
        /// </summary>
        public virtual void OnRemove()
        {
            _onRequireFetchHappenings.Dispatch();
            _updateLastViewedLottery.Dispatch(_container.Id);
            MailMessenger.Unsubscribe<FestivalUpdatedMailMessage>(this);
            DisposeSyntax.DisposeBy(_view);
        }

        /// <summary>
        /// Closes the screen only for this happening and only once it is no longer active.
        /// </summary>
        public void MailReceived(FestivalUpdatedMailMessage mailMessage)
        {
            if (mailMessage.HappeningId != _happening.Settings.Id)
                return;

            if (_happening.IsActive())
                return;

            Exit();
        }

        /// <summary>
        /// While an animation runs, the exit is only flagged here and is carried out by
        /// FinishAnimations.
        /// </summary>
        private void Exit()
        {
            if (_isAnimated)
            {
                _isShouldClose = true;
                return;
            }

            _updateEquipment.Dispatch();
            _screenManager.ShowPreviousScreen(true);
        }

        /// <summary>
        /// Any failure in the open chain shows a generic loading error and unlocks the view.
        /// FinishAnimations then carries out a deferred exit if one was requested.
        /// </summary>
        private void RequestFail(Exception exception)
        {
            UniversalPopup.CreateSimple(Localization.GetText("Loading error", false), null);
            _view.SetInteractionLock(false);
            FinishAnimations();
        }
    }
}
