/*
 * Team scenario variant that adds TDM scores to the header and fills the team tab with both
 * captured points panels hidden, after requesting player profiles.
 */
namespace MVCS.View.PostCombat
{
	public sealed class PostCombatTDMRegularScenario : PostCombatRegularScenarioBase
	{
		public PostCombatTDMRegularScenario()
		{
		}

		protected override void UpdateHeaders()
		{
			base.UpdateHeaders();
			_context.View.HeaderWidget.UpdateTDMScores();
		}

		protected override void UpdateTeamTab()
		{
			base.UpdateTeamTab();
			_context.PlayerProfilesSubService.TryUpdatePlayerProfiles();
			_context.View.FriendlyTeamHeader.SetCapturedPointsPanelActive(false);
			_context.View.EnemyTeamHeader.SetCapturedPointsPanelActive(false);
			_context.View.TeamTabWidget.FillValues();
		}
	}
}
