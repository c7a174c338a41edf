/*
 * Post-combat scenario variant whose team tab turns off the kills panel on both team headers and
 * turns on the capture score and captured points panels, after requesting player profiles.
 */
namespace MVCS.View.PostCombat
{
	public sealed class PostCombatKotHRegularScenario : PostCombatRegularScenarioBase
	{
		public PostCombatKotHRegularScenario()
		{
		}

		protected override void UpdateTeamTab()
		{
			_context.PlayerProfilesSubService.TryUpdatePlayerProfiles();
			_context.View.FriendlyTeamHeader.SetKillsPanelActive(false);
			_context.View.FriendlyTeamHeader.SetCaptureScorePanelActive(true);
			_context.View.FriendlyTeamHeader.SetCapturedPointsPanelActive(true);
			_context.View.EnemyTeamHeader.SetKillsPanelActive(false);
			_context.View.EnemyTeamHeader.SetCaptureScorePanelActive(true);
			_context.View.EnemyTeamHeader.SetCapturedPointsPanelActive(true);
			// Filled only after both headers have their panels switched.
			_context.View.TeamTabWidget.FillValues();
		}
	}
}
