/*
 * Connects the regular-chest screen view to the chest service. On registration it routes the
 * view's signals, the chest-status signal and app-resume mail to handlers, ties every subscription
 * to the view with DisposeWith, and requests the cached status. Each accepted status goes through
 * SetChestStatus, which stores it, pushes adapted chest data to the view and centres on the
 * current chest. While registered, the mediator sits in the late-update queue and feeds the
 * service's next-chest delta to the view every frame. Opening all chests chains the server call,
 * an effect popup, a details popup and a status refresh, and a failure shows a no-connection popup
 * that exits.
 */
namespace MVCS.View.Chest {
	using System;
	using Facebook.Unity;
	using Services;
	using BattleMechs.Client.Message.Chest;
	using BattleMechs.Client.Message.Gacha.Reward;
	using Controller;
	using GameUI;
	using Solvovel.App.Utils.DisposableManagement;
	using Solvovel.App.Utils.Extensions;
	using RSG;
	using Services.Chests;
	using strange.extensions.signal.impl;
	using Game.Core;
	using Solvovel.App.MVCS.Mediation;
	using Game.Mail;
	using Game.Logs;
	using UnityEngine;
	using Game.Common;
	using Zenject;
	using InjectAttribute = Zenject.InjectAttribute;
	using MVCS.View.Chest.Widgets;

	public class RegularChestMediator : IMediator, IMailSubscriber<AppPauseMessage>, ILateUpdatable {
		[Inject] RegularChestView _view;

		[Inject] IScreenManager _screenManager;

		[Inject] IChestService _chestService;

		[Inject] ChestStatusChanged _chestStatusChanged;

		/// <summary>
		/// The same placement is passed to ShowAd and to SkipByAd, so the skip is credited to the
		/// placement that was shown.
		/// </summary>
		private const VideoAdInGame Placement = VideoAdInGame.RegularChestSkip;

		readonly SubLogger _logger = LoggersRepository.Get(typeof(RegularChestMediator));
		
		/// <summary>
		/// The last status accepted by SetChestStatus. OpenRegularChests reads the chest count from
		/// it, so it stays unset until the first status with RegularChestInfoLite arrives.
		/// </summary>
		RegularChestStatusMessage _data;

		/// <summary>
		/// Метод вызывается при открытии экрана
		/// </summary>
		public void OnRegister() {
			// Each subscription is tied to the view with DisposeWith, so it is released when
			// OnRemove calls DisposeBy on the view.
			_view.OnBack.MapListener(Exit).DisposeWith(_view);
			_view.OnOpenRegularChests.MapListener<ChestRewardMessageWrapper>(OpenRegularChests).DisposeWith(_view);
			_view.OnOpenChestRewardDetails.MapListener<ChestRewardMessageWrapper>(OpenChestRewardDetails).DisposeWith(_view);
			_view.OnShowVideoAd.MapListener<ChestRewardMessageWrapper>(ShowVideoAd).DisposeWith(_view);
			_chestStatusChanged.MapListener(RefreshChestStatus).DisposeWith(_view);
			MailMessenger.SubscribeAsDisposable<AppPauseMessage>(this).DisposeWith(_view);
			// The initial request is tied to the view and has only a success handler. Errors are
			// reported only by the later refreshes in RefreshChestStatus.
			_chestService.CachedStatus().CancelWith(_view).Done(SetChestStatus);

			// Enrolling here is what makes DoLateUpdate run, and OnRemove must take the mediator
			// out of the queue again.
			UpdateQueue.AddToLateUpdateQueue(this);
		}

		//========================
		public ILateUpdatable next  {
			get;
			set;
		}

		public ILateUpdatable prev  {
			get;
			set;
		}

		//========================
		public void DoLateUpdate()
		{
			// Runs once per frame while enrolled, giving every chest renderer the same delta.
			_view.SetDeltaTimeNewChest(_chestService.NextChestDelta);
		}

		/// <summary>
		/// Метод вызывается при закрытии экрана
		/// </summary>
		public void OnRemove() {
			UpdateQueue.RemoveFromLateUpdateQueue(this);
			_view.DisposeBy();
		}

		private void ApplyLeagueData(RegularChestStatusMessage chestStatus) {

			// Every chest whose status is "CURRENT" triggers CenterOn, so if several match, the
			// last one wins. For statuses [OPENED, CURRENT, LOCKED] this calls CenterOn(1).
			for (int i = 0; i < chestStatus.ChestRewardMessages.Count; i++) {
				ChestRewardMessage chest = chestStatus.ChestRewardMessages[i];
				if (chest.Status == "CURRENT") {
					_view.CenterOnChest(i);
				}
			}

			// Division may be null, in which case the view hides the league widget.
			_view.SetLeagueData(chestStatus.Division);
		}

		void Exit() {
			_screenManager.ShowPreviousScreen(true);
		}

		private void OpenRegularChests(ChestRewardMessageWrapper rewardMessageWrapper) {
			// The count is read before the async call, so the details popup reports how many
			// chests there were when opening started, even if a status refresh replaces _data
			// meanwhile.
			int countToOpen = _data.RegularChestInfoLite.CurrentCount;
			// Keeps the server reply, because the later steps receive the effect popup's result
			// rather than this message.
			RegularChestOpenRewardMessage mes=null;
			_chestService.OpenAll()
				.Then(message=> mes=message)
				.Then((message)=>
					ChestRewardEffectPopup.Show(rewardMessageWrapper)
				)
				.Then(() => {
					// Runs only after the effect popup's promise resolves, using the wallet delta
					// from the stored open reply.
					ChestRewardDetailsPopup.CreateOpenAll(rewardMessageWrapper.Reward.LeagueType,
						rewardMessageWrapper.Reward.LeagueDivision, countToOpen, mes.WalletUpdateMessage.ContentDelta);
					// Reloads the status so the view stops showing the chests that were just
					// opened.
					_chestService.CachedStatus().CancelWith(_view).Done(SetChestStatus);
				})
				.Catch(OnOpenChestError);
		}

		private void ShowVideoAd(RegularChestOpenRewardMessage message) {
			// On success the chest service is asked to skip by ad; the failure callback takes its
			// argument and does nothing.
			PlayerContext.AdsService.ShowAd(Placement, () => _chestService.SkipByAd(Placement), _ => { });
		}

		private void ShowVideoAd(ChestRewardMessageWrapper chestReward) {
			PlayerContext.AdsService.ShowAd(Placement, () => _chestService.SkipByAd(Placement), _ => { });
		}

		void RefreshChestStatus() {
			// Unlike the request in OnRegister, this one shows the no-connection popup on failure.
			_chestService.CachedStatus().CancelWith(_view)
				.Done(SetChestStatus, OnGetChestStatusError);
		}

		void OpenChestRewardDetails(ChestRewardMessageWrapper chestReward) {
			// Sorts the reward contents before they are passed to the details popup.
			ChestRewardSortingHelper.SortReward(chestReward.Reward.Contents);
			ChestRewardDetailsPopup.CreateChestDetails(chestReward.Reward.LeagueType, chestReward.Reward.LeagueDivision,
				chestReward.Reward.Contents);
		}

		void OnOpenChestError(Exception exception) {
			ErrorPopup.CreateNoConnection(Exit);
		}

		void SetChestStatus(RegularChestStatusMessage chestStatus) {
			// A status without RegularChestInfoLite counts as a connection failure. It leaves
			// _data and the view as they were and offers only the exit.
			if (chestStatus.RegularChestInfoLite == null) {
				ErrorPopup.CreateNoConnection(Exit);
				return;
			}
			_data = chestStatus;
			_view.SetChestsData(ChestRewardMessageAdapter.Adapt(chestStatus, _chestService));
			ApplyLeagueData(chestStatus);
		}

		private void OnGetChestStatusError(Exception exception) {
			ErrorPopup.CreateNoConnection(Exit);
		}

		#region IMailSubscriber

		public void MailReceived(AppPauseMessage message) {
			// Refreshes only when the app resumes; a pause message with Pause true is ignored.
			if (!message.Pause) {
				RefreshChestStatus();
			}
		}

		#endregion
	}

}
