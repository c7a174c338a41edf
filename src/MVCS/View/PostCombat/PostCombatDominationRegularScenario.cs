/*
 * Team-tab update for regular matches of the domination-style types: it refreshes player profiles,
 * shows the captured-points panels on both team headers and refills the team tab.
 */
namespace MVCS.View.PostCombat
{
	using Game.Core;
	using Game.Localization;
	using MVCS.Model;

	public sealed class PostCombatDominationRegularScenario : PostCombatRegularScenarioBase
	{
		protected override void UpdateTeamTab()
		{
			_context.PlayerProfilesSubService.TryUpdatePlayerProfiles();

			_context.View.FriendlyTeamHeader.SetCapturedPointsPanelActive(true);
			_context.View.EnemyTeamHeader.SetCapturedPointsPanelActive(true);

			_context.View.TeamTabWidget.FillValues();
		}
	}
}
