/*
 * Base post-combat scenario for team matches. It builds the team tab widget, starts squad rejoin
 * and clan detail loading, refreshes the tabs as battle results arrive and keeps the bottom bar in
 * step with the selected tab. UpdateContents runs the header, player, team and rewards steps in
 * order and then UpdateBottom; derived scenarios override single steps. The bottom bar shows
 * loading while a squad rejoin or the clan request is pending, and ClanUpdated and SquadRejoined
 * redraw it once either settles.
 */
using Game.Core;
using Solvovel.App.Utils.DisposableManagement;
using Game.Logger;
using Game.Mail;
using Game.Mail.DuelMailMessages;
using Game.Localization;
using Solvovel.App.Utils.Extensions;
using BattleMechs.Client.Message.Chest;
using MVCS.Services;


namespace MVCS.View.PostCombat
{
	public class PostCombatRegularScenarioBase : PostCombatScenarioBase
	{
		private const string KeyJoinClanHint = "hangar/postcombat/join_clan_hint";
		private const string KeyToSquads = "squad/postcombat_back_button";
		private const string KeyLeagueHint = "league/postcombat_text";
		/// <summary>
		/// Owned by this scenario; Hide releases its pending request holder.
		/// </summary>
		private readonly PostCombatClanStateSubService _clansUpdateSubService = new PostCombatClanStateSubService();

		public PostCombatRegularScenarioBase()
		{
		}

		public override void Start()
		{
			_context.View.TeamTabWidget = new PostCombatTeamTabWidget();
			_context.View.TeamTabWidget.Init(_context);
		}

		public override void Show()
		{
			_context.SquadRejoinSubService.Start();
			_context.View.TabsWidget.ActivateTab(PostCombatMode.Player);

			var squadService = MenuContext.SquadService;
			if (squadService.HasActive)
			{
				// The holder is kept on the mediator so that SquadRejoined can release it when the
				// result arrives.
				_context.SquadRejoinHolder = _context.SquadRejoinSubService.StartRejoinAttempt();
			}

			// Already initialized clan data needs no request, and in that case Loading is false,
			// so the bottom bar does not wait.
			if (!_clansUpdateSubService.IsClansInited)
			{
				_clansUpdateSubService.UpdateDetails(ClanUpdated);
			}
		}

		public override void Subscribe()
		{
			_context.SquadRejoinSubService.Subscribe();
			// Unsubscribe does not remove this listener; its removal is tied to DisposeWith on the
			// view.
			_context.SquadRejoinSubService.SquadRejoined.MapListener(SquadRejoined).DisposeWith(_context.View);
			_context.View.ModeTabController.onTabClicked += OnTabChanged;
			_context.PremiumSubService.Subscribe();
		}

		public override void Unsubscribe()
		{
			_context.PremiumSubService.Unsubscribe();
			_context.View.ModeTabController.onTabClicked -= OnTabChanged;
			_context.SquadRejoinSubService.Unsubscribe();
		}

		private void OnTabChanged(int index)
		{
			// Tab indices are cast straight to PostCombatMode, so the tab order has to match the
			// enum values.
			_context.View.TabsWidget.SetupContentsForMode((PostCombatMode) index);
			UpdateBottom(index);
		}

		private void ClanUpdated()
		{
			UpdateBottom(_context.View.ModeTabController.CurrentTabIndex);
		}

		private void SquadRejoined(bool result)
		{
			Holder.SafeRelease(ref _context.SquadRejoinHolder);
			UpdateBottom(_context.View.ModeTabController.CurrentTabIndex);
		}

		public override void Hide()
		{
			_context.SquadRejoinSubService.Stop();
			_context.SnapshotSubService.Cancel();
			_clansUpdateSubService.Release();
		}

		public override void BackButtonClicked()
		{
			// Clears the stored match before passing the squad rejoin result to the redirect.
			Game.Core.ApplicationContext.MatchStorage.Clear();
			RedirectUIUtils.TryRedirectToSquad(_context.SquadRejoinSubService.RejoinedSquad);
		}

		public override void Loading(BattleResultInfo info)
		{
			UpdateContents();
		}

		public override void Loaded(BattleResultInfo info)
		{
			_context.VideoAdSubService.CheckVideoAdReward();
			UpdateContents();
			_context.View.ModeTabController.EnableAndShowTab(2);
			_context.View.ModeTabController.EnableAndShowTab(0);
			LeagueUIUtils.CheckDivisionChangeAndShowPopup(ApplicationContext.MatchStorage.LastMatchInfo.battleResult);
		}

		public override void OnSkipAnimation()
		{
			base.OnSkipAnimation();
			_context.View.PersonalStatsPanel.SpeedUpAnimation();
			_context.View.SkipAnimationButton.gameObject.SetActive(false);
		}

		protected virtual void UpdateContents()
		{
			UpdateHeaders();
			UpdatePlayerTab();
			UpdateTeamTab();
			UpdateRewardsTab();
			UpdateBottom(_context.View.ModeTabController.CurrentTabIndex);
		}

		protected virtual void UpdateHeaders()
		{
			_context.UpdateHeader();
		}

		protected virtual void UpdateTeamTab()
		{

		}

		protected virtual void UpdatePlayerTab()
		{
			_context.View.PersonalStatsPanel.FillPersonalStats();
			_context.View.PersonalStatsPanel.PlayNewAnimation();
		}

		protected virtual void UpdateRewardsTab()
		{
			// With battle chests off, tab 1 is only shown. With them on, it is disabled while the
			// chest status is read, then enabled, shown and made the active Rewards mode before
			// the chest widget gets the status and honor.
			if (!_context.ChestService.BattleChestsEnabled)
			{
				_context.View.ModeTabController.ShowTab(1);
				return;
			}

			_context.View.ModeTabController.DisableTab(1);
			var statusMessage = _context.ChestService.GetStatusAdaptedForPostcombat();
			_context.View.ModeTabController.EnableAndShowTab(1);
			_context.View.TabsWidget.ActivateTab(PostCombatMode.Rewards);
			_context.View.BattleChestsWidget.SetChestsData(statusMessage, _context.ChestService.Honor);
		}

		protected void UpdateBottom(int tabIndex)
		{
			var mode = (PostCombatMode) tabIndex;
			var rejoinInProgress = _context.SquadRejoinSubService.RejoinInProgress;
			var tryGetClanInfo = _clansUpdateSubService.Loading;

			// Either pending task forces loading mode and hides chat; for example, a finished
			// rejoin with clan details still loading still shows loading.
			if (rejoinInProgress || tryGetClanInfo)
			{
				_context.View.ChatButton.gameObject.SetActive(false);
                _context.View.BottomWidget.ActivateLoadingMode();
			}
			else
			{
				UpdateHintsPanel(mode);
			}
		}

		void UpdateHintsPanel(PostCombatMode mode)
		{
			// Uses KeyToSquads after a successful squad rejoin and the "toHangar" key otherwise.
			var backButtonLabel = Localization.GetText(_context.SquadRejoinSubService.RejoinedSquad ? KeyToSquads : "toHangar", true);
			var isClanMember = _clansUpdateSubService.IsMember;
			var isParticipantRejoinedSquad = _context.SquadRejoinSubService.RejoinedSquad;

			switch (mode)
			{
				case PostCombatMode.Team:
				{
                    // Clan members and rejoined squad members get chat and a plain back button.
                    // Everyone else gets the join-clan hint only if eligible, with the back label
                    // written directly into BackButtonText.
                    if (isClanMember || isParticipantRejoinedSquad)
                    {
						_context.View.ChatButton.gameObject.SetActive(true);
                        _context.View.BottomWidget.ActivateBackButtonMode(backButtonLabel);
                    }
                    else
                    {
						var canBecomeMember = _clansUpdateSubService.CanBecomeMember;
						_context.View.ChatButton.gameObject.SetActive(false);
						if (canBecomeMember)
						{
							_context.View.BottomWidget.ActivateHintMode(Localization.GetText(KeyJoinClanHint, false));
							_context.View.BackButtonText.text = backButtonLabel;
						}
						else
						{
						     _context.View.BottomWidget.ActivateBackButtonMode(backButtonLabel);
						}
                    }
				    break;
				}
				case PostCombatMode.Player:
				{
                    // The league hint also hides chat, and its text is formatted with the number
                    // of games until a division change.
                    var canShowLeagueChallengeHint = LeagueUIUtils.CanShowLeagueChallengeHint(ApplicationContext.MatchStorage.LastMatchInfo);
                    if (canShowLeagueChallengeHint) // hint is more important than going to squad
                    {
						_context.View.ChatButton.gameObject.SetActive(false);
                        var key = KeyLeagueHint;
                        var hintText = Localization.GetFormattedText(key, false, ApplicationContext.MatchStorage.LastMatchInfo.matchResult.League.ChangeDivision.GamesToChange);
                        _context.View.BottomWidget.ActivateHintMode(hintText);
						_context.View.BackButtonText.text = backButtonLabel;
                    }
                    else
                    {
						_context.View.ChatButton.gameObject.SetActive(isClanMember || isParticipantRejoinedSquad);
						_context.View.BottomWidget.ActivateBackButtonMode(backButtonLabel);
                    }
				    break;
				}
				case PostCombatMode.Rewards:
				{
					_context.View.ChatButton.gameObject.SetActive(isClanMember || isParticipantRejoinedSquad);
					_context.View.BottomWidget.ActivateBackButtonMode(backButtonLabel);
				    break;
				}
				case PostCombatMode.PlayersList:
				{
					// Players list mode only hides chat and leaves the bottom widget mode
					// unchanged.
					_context.View.ChatButton.gameObject.SetActive(false);
                    break;
				}
			}
		}

		public override void OnPlayersTabActivated()
		{
			base.OnPlayersTabActivated();
			// Of these three handlers, only the rewards one shows the go-to-battle button; the
			// player tab also tries to activate the video ad button.
			_context.View.GoToBattleButton.gameObject.SetActive(false);
			_context.VideoAdSubService.TryActivateVideoAdButton();
		}

		public override void OnRewardsTabActivated()
		{
			_context.View.GoToBattleButton.gameObject.SetActive(true);
			base.OnRewardsTabActivated();
		}

		public override void OnTeamsTabActivated()
		{
			_context.View.GoToBattleButton.gameObject.SetActive(false);
			base.OnTeamsTabActivated();
		}
	}
}
