/*
 * Adds the shared ChatScreenPart panel as a child before activating.
 */
using Game.Core;

namespace GameUI
{
	public class ClanScreen : UIScreen
	{
		public override void Activate()
		{
			AddChildPart(MenuContext.CoreGameUI.UIRoot.PanelsContainer.Get<ChatScreenPart>());
			base.Activate();
		}
	}
}
