/*
 * Shows the league screen as three mutually exclusive panels (My, Friends, Top) switched by a tab
 * controller. On show it displays the My panel, subscribes to season-reward mail and tab clicks,
 * disables every tab and requests the division list. The tabs are re-enabled only when that
 * request succeeds; on failure an error popup appears whose action returns to the previous screen.
 * A pending season reward opens the info popup when regular chests are enabled and the reward
 * popup otherwise, both on show and whenever a season-reward message arrives. Hiding stops the
 * request and undoes both subscriptions.
 */
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Requests;
using UnityEngine;

namespace GameUI
{
	public class LeagueScreenPart : BaseUIScreenPart, IMailSubscriber<LeagueSeasonRewardMessage>
	{
		/// <summary>
		/// OnTabChanged casts the tab index straight to this enum, so the order My=0, Friends=1,
		/// Top=2 must match the tab order in the tab controller.
		/// </summary>
		private enum ScreenMode
		{
			My,
			Friends,
			Top
		}

		/// <summary>
		/// Kept so that OnHideActions can stop the division request through Request.Stop.
		/// </summary>
		private DivisionsRequest _request;

		[SerializeField]
		private BaseTabController _modeTabController;

		[SerializeField, Header("Screen Tabs")]
		private BaseUIScreenPart _myPanel;

		[SerializeField]
		private BaseUIScreenPart _friendsPanel;

		[SerializeField]
		private BaseUIScreenPart _topPanel;


		protected override void OnShowActions()
		{
			base.OnShowActions();
			SetMode(ScreenMode.My);
			Subscribe();
			// The tabs stay disabled until GetDivisionsListSuccess enables them, so the user
			// cannot switch panels before the division list has loaded.
			_modeTabController.DisableAllTabs();
			_request = MenuContext.LeagueManager.GetDivisions(GetDivisionsListSuccess, GetDivisionsListFail, 0);

            if (MenuContext.LeagueManager.HasSeasonReward())
            {
                if(MenuContext.ChestService.RegularChestsEnabled)
                {
                    LeagueInfoPopup.CreateEndSeasonTransaction(MenuContext.LeagueManager.EndSeasonTransaction);
                }
                else
                {
                    LeagueRewardPopup.Create(MenuContext.LeagueManager.EndSeasonTransaction);
                }
            }
        }

		protected override void OnHideActions()
		{
			// Stops the division request that OnShowActions started before the subscriptions are
			// removed.
			Request.Stop(ref _request);
			Unsubscribe();
			base.OnHideActions();
		}

		#region ISubscriber impl

		private void Subscribe()
		{
			MailMessenger.Subscribe<LeagueSeasonRewardMessage>(this);
			_modeTabController.onTabClicked += OnTabChanged;
		}

		private void Unsubscribe()
		{
			MailMessenger.Unsubscribe<LeagueSeasonRewardMessage>(this);
			_modeTabController.onTabClicked -= OnTabChanged;
		}

		/// <summary>
		/// The message contents are not read; the same LeagueManager check as in OnShowActions
		/// decides whether a popup opens.
		/// </summary>
		public void MailReceived(LeagueSeasonRewardMessage message)
        {
            if (MenuContext.LeagueManager.HasSeasonReward())
            {
                if (MenuContext.ChestService.RegularChestsEnabled)
                {
                    LeagueInfoPopup.CreateEndSeasonTransaction(MenuContext.LeagueManager.EndSeasonTransaction);
                }
                else
                {
                    LeagueRewardPopup.Create(MenuContext.LeagueManager.EndSeasonTransaction);
                }
            }
        }

		#endregion ISubscriber impl

		void GetDivisionsListSuccess(List<DivisionInfo> divisions)
		{
			_modeTabController.EnableTab((int)ScreenMode.My);
			_modeTabController.EnableTab((int)ScreenMode.Friends);
			_modeTabController.EnableTab((int)ScreenMode.Top);
			
			// Once all three tabs become clickable, the view is reset to the My panel.
			SetMode(ScreenMode.My);
		}

		void GetDivisionsListFail(int code, ResponseError responseError, ErrorMessage message)
		{
			// The popup's action is OnBackButtonClicked, so a failed load leaves the league screen
			// for the previous one.
			ErrorPopup.Create(Localization.GetText("league/error_league_server_out"), OnBackButtonClicked, string.Empty);
		}

		public void OnBackButtonClicked()
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen();
		}

		private void OnTabChanged(int index)
		{
			SetMode((ScreenMode)index);
		}

		private void SetMode(ScreenMode mode)
		{
			// An index outside 0 to 2 matches no case and leaves every panel as it was.
			switch (mode)
			{
				case ScreenMode.My:
					_myPanel.Show();
					_friendsPanel.Hide();
					_topPanel.Hide();
					break;
				case ScreenMode.Friends:
					_myPanel.Hide();
					_friendsPanel.Show();
					_topPanel.Hide();
					break;
				case ScreenMode.Top:
					_myPanel.Hide();
					_friendsPanel.Hide();
					_topPanel.Show();
					break;
			}
		}
	}
}
