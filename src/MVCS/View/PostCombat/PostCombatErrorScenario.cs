/*
 * Fallback scenario used when the match is missing or unsupported. Show opens an OK popup over a
 * background that can't be clicked. The popup's OK callback and the back button both redirect to
 * the garage, and every other override does nothing.
 */
namespace MVCS.View.PostCombat
{
	using Game.Localization;
	using GameUI;

	public class PostCombatErrorScenario : PostCombatScenarioBase
	{
		public override void Start()
		{
			
		}

		public override void Show()
		{
			UniversalPopup.CreateOkWithUnclickableBackground(Localization.GetText(PostCombatMediator.KeyErrorServerUnavailable, true), BackButtonClicked);
		}

		public override void Subscribe()
		{

		}

		public override void Unsubscribe()
		{

		}

		public override void Hide()
		{
			
		}

		public override void Loading(Game.Logger.BattleResultInfo info)
		{
			
		}

		public override void Loaded(Game.Logger.BattleResultInfo info)
		{
		
		}

		public override void BackButtonClicked()
		{
			RedirectUIUtils.RedirectToGarage();
		}
	}
}
