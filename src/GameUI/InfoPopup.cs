/*
 * Info popup dialog with flags for where it may appear. CanBeShownOnScreen tests the current
 * screen type against the screensMask whitelist, or against screenBlacklist when
 * useScreenBlacklist is set.
 */
using System.Collections.Generic;
using Game.Core;

namespace GameUI
{
   public class InfoPopup : DialogBehaviour
   {
      public bool CanShowInIdle;
      public bool CanInterruptDialogs; //this exist for possibility to have non-intrusive notifications, like tooltip to unlocked building like museum.
      public List<ScreensManager.Screens> screensMask;

      [UnityEngine.Header("Override screenmask:")]
      [UnityEngine.Space(5)]
      public bool useScreenBlacklist;
      public List<ScreensManager.Screens> screenBlacklist;

      public bool CanBeShownOnScreen()
      {
         ScreensManager.Screens currentScreen = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType;
         // Only one list is consulted: screensMask is ignored while useScreenBlacklist is true,
         // and screenBlacklist is ignored otherwise.
         if ((!useScreenBlacklist && screensMask.Contains(currentScreen)) ||
            (useScreenBlacklist && !screenBlacklist.Contains(currentScreen)))
            return true;
         return false;
      }
   }
}
