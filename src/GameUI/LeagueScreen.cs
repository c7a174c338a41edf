/*
 * Adds the chat part on each activation, so it activates and shows with the screen.
 */
using Game.Core;

namespace GameUI
{
    public class LeagueScreen : UIScreen
    {
        public override void Activate()
        {
            AddChildPart(MenuContext.CoreGameUI.UIRoot.PanelsContainer.Get<ChatScreenPart>());
            base.Activate();
        }
    }
}
