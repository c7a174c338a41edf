/*
 * Runs the monopoly lottery screen on top of the lottery gacha mediator. It plays the
 * received-reward flow and the skip flow as promise chains tied to the view, shows a
 * monopoly-specific reset popup, and tracks an analytics exit event when the mediator is removed.
 * The exit reason starts as disconnect and is overwritten by the bank, back-button,
 * hardware-button and app-quit handlers, so whichever fired last before OnRemove is reported.
 * Signal listeners are disposed with the view, while the app-quit mail subscription is removed
 * explicitly in OnRemove.
 */
namespace MVCS.View.Gacha.Lottery
{
	using System.Collections.Generic;
	using BattleMechs.Client.Message.Gacha;
	using BattleMechs.Client.Message.Gacha.Reward;
	using Controller;
	using GameUI.Analytics;
	using Game.Core;
	using Game.Localization;
	using Game.Mail;
	using JetBrains.Annotations;
	using MVCS.View.Gacha.Popup.Reset;
	using Newtonsoft.Json.Utilities;
	using static Price;
	using Solvovel.App.Utils;
	using Solvovel.App.Utils.DisposableManagement;
	using Solvovel.App.Utils.Extensions;
	using UnityEngine;
	using Zenject;
	using InjectAttribute = Zenject.InjectAttribute;

	public class MonopolyGachaMediator : LotteryGachaMediator, IMailSubscriber<AppQuitMessage>
	{
		[Inject] private OnBuyResourceBySubPanel _onBuyResourceBySubPanel;
		[Inject] private ClosedByHardwareButtonSignal _closedByHardwareButtonSignal;

		private MonopolyLotteryView _monopolyView;
		private long _startTime;
		private string _exitReason = Analitycs.MonopolyExitReason.DISCONNECT;

		public override void OnRegister()
		{
			base.OnRegister();
			_monopolyView = (MonopolyLotteryView)_view;
			_monopolyView.OnAnimationSkip.MapListener(AnimationSkippedHandler).DisposeWith(_view);
			// Captured at registration, so time_spent covers the whole period the mediator was
			// registered.
			_startTime = ServerTimeUtils.currentServerTime;

			_onBuyResourceBySubPanel.MapListener(BuyResourceBySubPanelHandler).DisposeWith(_view);
			_closedByHardwareButtonSignal.MapListener(ClosedByHardwareButtonHandler).DisposeWith(_view);
			MailMessenger.Subscribe<AppQuitMessage>(this);
		}

		private void AnimationSkippedHandler()
		{
			// A skip applies the shard reward first; once SkipAnimations completes it runs the
			// same wallet, unlock, complete and finish steps as the tail of ShowReceivedReward.
			TryApplyShardReward();
			_monopolyView.SkipAnimations()
				.AsPromise().CancelWith(_view)
				.Then(() => MenuContext.Wallet.Apply(_receivedReward))
				.Then(() => _view.SetInteractionLock(false))
				.Then(() => _view.OpenAnimationComplete())
				.Then(() => FinishAnimations());
		}

		protected override void ShowReceivedReward()
		{
			// Only the first reward's id is used to find the card, and the cast requires Rewards
			// to be a List.
			var rewardId = ((List<GachaRewardMessage>)_receivedReward.Rewards)[0].Id;
			// -1 means no card has been chosen yet, so the index is looked up by reward id;
			// FindIndex itself returns -1 when no card matches.
			if (_selectedIndex == -1)
			{
				_selectedIndex = _viewModel.Rewards.FindIndex(x => x.Message.Id == rewardId);
			}

			// The RewardFlow step is turned into a promise and returned, so the wallet update and
			// the steps after it follow the board animation.
			_view.StopOnReward(_selectedIndex)
				.AsPromise().CancelWith(_view)
				.Then(() => TryApplyShardReward())
				.Then(() => _monopolyView.RewardFlow(_selectedIndex, _receivedReward.Rewards, _viewModel).AsPromise().CancelWith(_view))
				.Then(() => MenuContext.Wallet.Apply(_receivedReward))
				.Then(() => _view.SetInteractionLock(false))
				.Then(() => _view.OpenAnimationComplete())
				.Then(() => FinishAnimations())
				;
		}

		protected override void ShowResetPopup()
		{
			ResetGachaPopup.Create().SetupLocalizations(
				Localization.GetText("gacha/lucky/monopoly/renew_header"),
				Localization.GetText("gacha/lucky/monopoly/renew_text"),
				Localization.GetText("gacha/lucky/monopoly/renew_button"));
		}

		public override void OnRemove()
		{
			// Unsubscribing comes before tracking, and the tracked reason is whatever the handlers
			// set last.
			MailMessenger.Unsubscribe<AppQuitMessage>(this);
			TrackExitEvent();

			base.OnRemove();
		}

		private void TrackExitEvent()
		{
			var vm = (MonopolyGachaContainerViewModel)_viewModel;
			var container = vm._container;
			var now = ServerTimeUtils.currentServerTime;
			// Integer division truncates, so a difference of 65500 becomes 65.
			var timeSpent = (now - _startTime) / 1000;
			new AnalitycsBuilder("monopoly/exit")
				.AddParam("monopoly_id", container.TrackId)
				.AddParam("time_spent", timeSpent)
				.AddParam("circle_number", vm.CurrentLap)
				.AddParam("exit_reason", _exitReason)
				.Track();
		}

		private void BuyResourceBySubPanelHandler()
		{
			_exitReason = Analitycs.MonopolyExitReason.BANK;
		}

		protected override void BuyCurrencyHandler(CurrencyType priceCurrencyType)
		{
			_exitReason = Analitycs.MonopolyExitReason.BANK;
			base.BuyCurrencyHandler(priceCurrencyType);
		}

		protected override void BackButtonClickHandler()
		{
			// The back button and the hardware back button both report the hangar reason.
			_exitReason = Analitycs.MonopolyExitReason.HANGAR;
			base.BackButtonClickHandler();
		}

		public void MailReceived(AppQuitMessage message)
		{
			_exitReason = Analitycs.MonopolyExitReason.CLOSE_GAME;
		}

		private void ClosedByHardwareButtonHandler()
		{
			_exitReason = Analitycs.MonopolyExitReason.HANGAR;
		}
	}
}
