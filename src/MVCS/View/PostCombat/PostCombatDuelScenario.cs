/*
 * Default duel scenario: both team headers show captured points and hide rewards, while their
 * other panels are left in whatever state they already have.
 */
namespace MVCS.View.PostCombat
{
	using Game.Localization;
	using Game.Core;
	using Services.Duel;

	public sealed class PostCombatDuelScenario : PostCombatDuelScenarioBase
	{
		protected override void UpdateTeamHeaders()
		{
			var view = _context.View;

			view.FriendlyTeamHeader.SetCapturedPointsPanelActive(true);
			view.EnemyTeamHeader.SetCapturedPointsPanelActive(true);

			view.FriendlyTeamHeader.SetRewardPanelActive(false);
			view.EnemyTeamHeader.SetRewardPanelActive(false);
		}
	}
}
