/*
 * Back always goes to the garage screen instead of the previous screen.
 */
using UnityEngine;
using Game.Core;

namespace GameUI
{
    public class InboxScreen : UIScreen
    {
        public override void OnBackPressed() {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
        }
    }
}
