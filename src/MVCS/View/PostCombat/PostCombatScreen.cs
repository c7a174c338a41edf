/*
 * Hardware back only dispatches the close signal and skips the base back handling.
 */
namespace MVCS.View.PostCombat
{
	using Game.Core;
	using GameUI;
	
	public class PostCombatScreen : UIScreen
	{
		public override void OnBackPressed()
		{
			MenuContext.ClosedByHardwareButtonSignal.Dispatch();
		}
	}
}
