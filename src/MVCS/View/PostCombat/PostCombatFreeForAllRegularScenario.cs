/*
 * Post-combat scenario for free-for-all matches. It swaps the team tab for a players list widget
 * and refreshes that list in place of the team tab whenever results update.
 */
using Game.Core;
using Game.Logger;

namespace MVCS.View.PostCombat
{
	public class PostCombatFreeForAllRegularScenario : PostCombatRegularScenarioBase
	{
		public PostCombatFreeForAllRegularScenario()
		{
		}

		public override void Start()
		{
			base.Start();
			// Replaces the widget that base.Start just created and initialized, so base.Start has
			// to run first or it would overwrite this one.
			_context.View.TeamTabWidget = new PostCombatPlayersTabWidget();
			_context.View.TeamTabWidget.Init(_context);
		}

		public override void Loaded(BattleResultInfo info)
		{
			_context.VideoAdSubService.CheckVideoAdReward();
			UpdateContents();
			_context.View.ModeTabController.EnableAndShowTab(2);
			// Unlike the base Loaded, this enables tab 3 after tab 2 instead of tab 0.
			_context.View.ModeTabController.EnableAndShowTab(3);
			LeagueUIUtils.CheckDivisionChangeAndShowPopup(ApplicationContext.MatchStorage.LastMatchInfo.battleResult);
		}

		protected override void UpdateContents()
		{
			UpdateHeaders();
			UpdatePlayerTab();
			UpdatePlayersListTab();
			UpdateRewardsTab();
			UpdateBottom(_context.View.ModeTabController.CurrentTabIndex);
		}

		private void UpdatePlayersListTab()
		{
			_context.PlayerProfilesSubService.TryUpdatePlayerProfiles();
			_context.View.TeamTabWidget.FillValues();
			_context.View.FFATeamPanelHeader.SetEnemyActorLabelActive(MatchUIUtils.FFAShowEnemyNumbers());
		}
	}
}
