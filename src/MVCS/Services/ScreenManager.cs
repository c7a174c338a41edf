/*
 * A thin facade over the core UI's screens manager and loading splash. Every call reaches them
 * through MenuContext instead of caching a reference.
 */
using System.Collections.Generic;
using Game.Core;
using Game.Logs;
using GameUI;

namespace MVCS.Services
{
    public class ScreenManager : IScreenManager
    {
        public UIScreen CurrentScreen
        {
            get { return MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen; }
        }

        public void ShowPreviousScreen(bool useFade = true)
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(useFade);
        }

        /// <summary>
        /// payload defaults to null and is passed to the screens manager unchanged.
        /// </summary>
        public void ShowScreen(ScreensManager.Screens targetScreen, Dictionary<string, string> payload = null)
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(targetScreen, payload);
        }

        public void ChangeLoadingSplashVisibility(bool isShowed)
        {
            // true shows the splash, passing true to ShowLoadingSplash, and false hides it.
            if (isShowed)
                MenuContext.CoreGameUI.ShowLoadingSplash(true);
            else
                MenuContext.CoreGameUI.HideLoadingSplash();
        }
    }
}
