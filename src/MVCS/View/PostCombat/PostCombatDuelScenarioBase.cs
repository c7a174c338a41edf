/*
 * Post-combat flow shared by duel matches. Start installs a duel team tab, and Show starts rejoin
 * tracking and, if a duel is still active, begins a rejoin whose holder lives on the mediator.
 * While a rejoin is in progress the bottom bar stays in loading mode. When the rejoin event fires,
 * the holder is released and the bottom bar switches to hint mode, with a back-button label
 * leading either to the duel or to the hangar. Subclasses customize only the team headers and the
 * score, through two empty hooks.
 */
namespace MVCS.View.PostCombat
{
	using BattleMechs.Client.Message.Duel;
	using MVCS.Services.Player;
	using Game.Core;
	using Game.Localization;
	using Solvovel.App.Utils.Extensions;
	using MVCS.Services.Duel;
	using Game.Logger;

	public class PostCombatDuelScenarioBase : PostCombatScenarioBase
	{
		private const string KeyToDuel = "duel/postcombat_toduel_button";
		private const string KeyDuelHint = "duel/precombat_hint";

		public override void Start()
		{
			_context.View.TeamTabWidget = new PostCombatDuelTeamTabWidget();
			_context.View.TeamTabWidget.Init(_context);
		}

		public override void Show()
		{
			_context.DuelRejoinSubService.Start();
			_context.View.BottomWidget.ActivateLoadingMode();
			_context.View.ShareButton.gameObject.SetActive(Player.ShareIsEnabled);

			_context.View.TabsWidget.ActivateTab(PostCombatMode.Team);

			_context.View.ModeTabController.gameObject.SetActive(false);

			var duelService = MenuContext.DuelService;
			// A rejoin is requested only for an active duel; otherwise UpdateBottom decides purely
			// from the rejoin service's in-progress flag.
			if (duelService.HasActive)
				_context.DuelRejoinHolder = _context.DuelRejoinSubService.Rejoin();
		}

		public override void Subscribe()
		{
			_context.DuelRejoinSubService.Subscribe();
			_context.DuelRejoinSubService.Rejoined += OnDuelRejoined;
		}

		public override void Unsubscribe()
		{
			_context.DuelRejoinSubService.Rejoined -= OnDuelRejoined;
			_context.DuelRejoinSubService.Unsubscribe();
		}

		public override void Hide()
		{
			_context.DuelRejoinSubService.Stop();
		}

		public override void BackButtonClicked()
		{
			// Stored match info is cleared first, and the redirect then receives the rejoin
			// service's RejoinedDuel flag.
			ApplicationContext.MatchStorage.Clear();
			RedirectUIUtils.TryRedirectToDuel(_context.DuelRejoinSubService.RejoinedDuel);
		}

		public override void Loading(BattleResultInfo info)
		{
			UpdateBottom();
		}

		public override void Loaded(BattleResultInfo info)
		{
			UpdateTabs();
		}

		private void OnDuelRejoined(bool result)
		{
			Holder.SafeRelease(ref _context.DuelRejoinHolder);

			UpdateBottom();
		}

		private void UpdateTabs()
		{
			_context.View.SkipAnimationButton.gameObject.SetActive(false);
			UpdateTeamHeaders();
			_context.PlayerProfilesSubService.TryUpdatePlayerProfiles();

			UpdateTop();
			_context.View.TeamTabWidget.FillValues();
			UpdateBottom();
		}

		private void UpdateTop()
		{
			_context.UpdateHeader();
			UpdateScore();
		}

		protected virtual void UpdateTeamHeaders()
		{
		}

		protected virtual void UpdateScore()
		{
		}

		private void UpdateBottom()
		{
			bool rejoinInProgress = _context.DuelRejoinSubService.RejoinInProgress;

			if (rejoinInProgress)
			{
				_context.View.BottomWidget.ActivateLoadingMode();
			}
			else
			{
				// RejoinedDuel true picks the to-duel label; false picks the shared to-hangar key.
				string buttonText = Localization.GetText(
				_context.DuelRejoinSubService.RejoinedDuel
					? KeyToDuel
					: PostCombatView.KeyToHangar, false);

				_context.View.BottomWidget.ActivateHintMode(Localization.GetText(KeyDuelHint, false));
				_context.View.BackButtonText.text = buttonText;
			}

			// The chat button is hidden in both the loading and the hint branch.
			_context.View.ChatButton.gameObject.SetActive(false);
		}
	}
}
