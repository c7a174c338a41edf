/*
 * Screen part whose hangar button returns to the previous screen through the screens manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using Game.Localization;

namespace GameUI
{
    public class LaboratoryUIScreenPart : BaseUIScreenPart
    {
        public void OnHangarButtonClicked()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
        }
    }
}
