/*
 * Duel scenario for king-of-the-hill matches. Both team headers show capture score and captured
 * points and hide the kills and reward panels. The duel base calls this hook during its tab update
 * after results load.
 */
namespace MVCS.View.PostCombat
{
	using Game.Localization;
	using Game.Core;
	using Services.Duel;

	public class PostCombatDuelKotHScenario : PostCombatDuelScenarioBase
	{
		protected override void UpdateTeamHeaders()
		{
			var view = _context.View;
			view.FriendlyTeamHeader.SetKillsPanelActive(false);
			view.FriendlyTeamHeader.SetCaptureScorePanelActive(true);
			view.FriendlyTeamHeader.SetCapturedPointsPanelActive(true);
			view.FriendlyTeamHeader.SetRewardPanelActive(false);

			view.EnemyTeamHeader.SetKillsPanelActive(false);
			view.EnemyTeamHeader.SetCaptureScorePanelActive(true);
			view.EnemyTeamHeader.SetCapturedPointsPanelActive(true);
			view.EnemyTeamHeader.SetRewardPanelActive(false);
		}
	}
}
