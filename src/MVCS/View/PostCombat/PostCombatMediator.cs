/*
 * Mediates the post-combat screen. On registration it picks a scenario for the last match. When
 * the view is shown, it passes itself to the scenario as context, initializes the widgets and
 * sub-services, then lets the scenario show and subscribe. Match loading events are forwarded to
 * the scenario. Only the back and show listeners are mapped at registration; the other buttons are
 * mapped once results have loaded. The public holders and sub-services are state that scenarios
 * and widgets share through the context, and OnRemove releases every holder and unwinds
 * subscriptions.
 */
namespace MVCS.View.PostCombat
{
	using Game.Core;
	using Game.Localization;
	using Game.Logger;
	using Game.Logs;
	using MVCS.Controller;
	using MVCS.Model;
	using MVCS.Services;
	using MVCS.Services.Chests;
	using System;
	using Solvovel;
	using Solvovel.App.MVCS.Mediation;
	using Solvovel.App.Utils.DisposableManagement;
	using Solvovel.App.Utils.Extensions;
	using RSG;
	using strange.extensions.signal.impl;
	using UnityEngine;
	using Zenject;
	using InjectAttribute = Zenject.InjectAttribute;
	using GameUI;

	public class PostCombatMediator : IMediator, IMatchLoadEventsReceiver
	{
		public const string KeyErrorServerUnavailable = "postcombat/error_server_unavailable";

		/// <summary>
		/// Assigned by scenarios and sub-services; each holder is passed by reference to
		/// SafeRelease on removal.
		/// </summary>
		public Holder SquadRejoinHolder;
		public Holder UpgradeRewardHolder;
		public Holder ShowAdHolder;
		public Holder DuelRejoinHolder;

		[Inject] private PostCombatView _view;
		[Inject] private IBattleChestService _chestService;

		private PostCombatScenarioBase _scenario;

		[Inject] private ClosedByHardwareButtonSignal _closedByHardwareButtonSignal;
		public readonly SubLogger Logger = LoggersRepository.Get(typeof(PostCombatMediator));

		/// <summary>
		/// Created with the mediator; several are initialized in OnShow with this mediator, through
		/// which they reach the view and each other.
		/// </summary>
		public PostCombatSnapshotSubService SnapshotSubService = new PostCombatSnapshotSubService();
		public PostCombatVideoAdSubService VideoAdSubService = new PostCombatVideoAdSubService();
		public PostCombatMatchWatchSubService MatchWatchSubService = new PostCombatMatchWatchSubService();
		public PostCombatSquadRejoinSubService SquadRejoinSubService = new PostCombatSquadRejoinSubService();
		public PostCombatDuelRejoinSubService DuelRejoinSubService = new PostCombatDuelRejoinSubService();
		public PostCombatPlayerPremiumSubService PremiumSubService = new PostCombatPlayerPremiumSubService();
		public PostCombatPlayerProfilesSubService PlayerProfilesSubService = new PostCombatPlayerProfilesSubService();
		public PostCombatRewardsSubService RewardsSubService = new PostCombatRewardsSubService();

		public IBattleChestService ChestService { get { return _chestService; } }
		public PostCombatView View { get { return _view; }}

		public void OnRegister()
		{
			_view.OnBack.MapListener(OnBackButtonClicked).DisposeWith(_view);
			_view.OnShow.MapListener(OnShow).DisposeWith(_view);

			// The factory returns the error scenario for a null match and never returns null
			// itself.
			_scenario = PostCombatScenariosFactory.CreateForMatch(ApplicationContext.MatchStorage.LastMatchInfo);
		}

		public void OnRemove()
		{
			Holder.SafeRelease(ref SquadRejoinHolder);
			Holder.SafeRelease(ref UpgradeRewardHolder);
			Holder.SafeRelease(ref ShowAdHolder);
			Holder.SafeRelease(ref DuelRejoinHolder);

			MatchWatchSubService.Unsubscribe();

			PlayerProfilesSubService.Uninit();

			if (_scenario != null)
			{
				_scenario.Unsubscribe();
				_scenario.Hide();
			}
		}

		public void StartedLoading()
		{
			_view.LoadingSymbolObject.SetActive(true);
			_scenario.StartedLoading();
		}

		public void Loading(BattleResultInfo info)
		{
			Player.LoadLightInfo(null, null);

			_view.BattleResultBackgroundWidget.SetupDefault();

			_scenario.Loading(info);
		}

		public void Loaded(BattleResultInfo info)
		{
			_view.LoadingSymbolObject.SetActive(false);
			Player.LoadLightInfo(null, null);
			_scenario.Loaded(info);

			// The result background is shown only when battle chests are enabled; otherwise it
			// stays as SetupDefault left it during Loading.
			if (_chestService.BattleChestsEnabled)
				_view.BattleResultBackgroundWidget.SetupResult(info.Result);

			// Mapped only after results arrive, so these buttons do nothing until then; each
			// listener is disposed with the view.
			_view.OnSkipAnimation.MapListener(OnSkipAnimationButtonClicked).DisposeWith(_view);
			_view.OnGetPremium.MapListener(OnGetPremiumButtonClicked).DisposeWith(_view);
			_view.OnVideoAd.MapListener(OnVideoAdButtonClick).DisposeWith(_view);
			_view.OnShare.MapListener(OnShareButtonClick).DisposeWith(_view);
			_view.OnChatBgClicked.MapListener(OnChatBackgroundClick).DisposeWith(_view);
			(_view.BattleChestsWidget).OnVideoAdClick.MapListener(OnBattleTabVideoAdButtonClick).DisposeWith(_view);
			_closedByHardwareButtonSignal.MapListener(OnBackButtonClicked).DisposeWith(_view);
		}

		public virtual void LoadingError()
		{
			_view.LoadingSymbolObject.SetActive(false);
			UniversalPopup.CreateSystemPopup(KeyErrorServerUnavailable, PostCombatView.KeyToHangar, OnBackButtonClicked);
			_scenario.LoadingError();
		}

		public void UpdateHeader()
		{
			// The PERCENTAGE reward's Percents is cast to int, dropping any fraction: 12.7 becomes
			// 12.
			_view.HeaderWidget.SetPercentage((int)RewardsSubService.GetRewardForType(false, "PERCENTAGE").Percents);
			_view.HeaderWidget.UpdateHeaders();
		}

		private void OnShow()
		{
			// The header and mode tabs start hidden; the scenario and tab activation reveal what
			// they need.
			_view.HeaderWidget.Hide();
			_view.ModeTabController.DisableAllTabs();
			_view.ModeTabController.HideAllTabs();

			// Must come before Start, since scenario methods reach the view and sub-services
			// through this context.
			_scenario.SetContext(this);

			_scenario.Start();

			_view.PersonalStatsPanel.Init(RewardsSubService, VideoAdSubService);
			_view.TabsWidget.Init(_view, _scenario);
			_view.BottomWidget.Init(this);
			if (_chestService.BattleChestsEnabled)
			{
				_view.BattleChestsWidget.Init(this);
			}

			PremiumSubService.Init(this);
			VideoAdSubService.Init(this);
			PlayerProfilesSubService.Init(this);

			// The scenario shows only after the sub-services are initialized, and match watching
			// subscribes last.
			_scenario.Show();
			_scenario.Subscribe();

			MatchWatchSubService.Init(this);
			MatchWatchSubService.Subscribe();
		}

		private void OnBackButtonClicked()
		{
			_scenario.BackButtonClicked();
		}

		private void OnSkipAnimationButtonClicked()
		{
			_scenario.OnSkipAnimation();
		}

		private void OnGetPremiumButtonClicked()
		{
			PremiumSubService.OpenPurchasePopup(
				ApplicationContext.MatchStorage.LastMatchInfo.battleId,
				_view.PersonalStatsPanel.ScBonus,
				_view.PersonalStatsPanel.XpBonus);
		}

		private void OnVideoAdButtonClick()
		{
			VideoAdSubService.ShowAdDefault();
		}

		private void OnBattleTabVideoAdButtonClick()
		{
			VideoAdSubService.ShowAd(VideoAdInGame.PostcombatBattleChestTabReward);
		}

		private void OnShareButtonClick()
		{
			// Stays disabled until the snapshot's completion callback re-enables it, so shares
			// can't overlap.
			_view.ShareButton.enabled = false;

			var lastMatch = ApplicationContext.MatchStorage.LastMatchInfo;
			SnapshotSubService.Start(
				lastMatch,
				PlayerProfilesSubService.GetLoadedProfiles(),
				_view.IsSquadMatch,
				() => { _view.ShareButton.enabled = true; },
				_view.gameObject);
		}

		private void OnChatBackgroundClick()
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.chatUiManager.Close();
		}
	}
}
