/*
 * Screen whose hardware back dispatches the shared close signal before the base back handling.
 */
namespace MVCS.View.Gacha
{
	using Game.Core;
	using GameUI;

	public class LuckyGachaScreen : UIScreen
	{
		public override void OnBackPressed()
		{
			MenuContext.ClosedByHardwareButtonSignal.Dispatch();
			base.OnBackPressed();
		}
	}
}
