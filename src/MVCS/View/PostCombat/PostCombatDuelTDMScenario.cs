/*
 * Duel scenario for team deathmatch. The header shows TDM scores through the score hook, and both
 * team headers hide their captured-points and reward panels.
 */
namespace MVCS.View.PostCombat
{
	using Game.Localization;
	using Game.Core;
	using Services.Duel;
	
	public sealed class PostCombatDuelTDMScenario : PostCombatDuelScenarioBase
	{
		protected override void UpdateScore()
		{
			_context.View.HeaderWidget.UpdateTDMScores();
		}

		protected override void UpdateTeamHeaders()
		{
			var view = _context.View;

			view.FriendlyTeamHeader.SetCapturedPointsPanelActive(false);
			view.EnemyTeamHeader.SetCapturedPointsPanelActive(false);

			view.FriendlyTeamHeader.SetRewardPanelActive(false);
			view.EnemyTeamHeader.SetRewardPanelActive(false);
		}
	}
}
