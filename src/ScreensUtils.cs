/*
 * Extension that reports whether a nullable screen is one of the two garage screens; null gives
 * false.
 */
using GameUI;

public static class ScreensUtils
{
    public static bool IsGarageRelativeScreen(this ScreensManager.Screens? screen)
    {
        if (screen == null) 
            return false;
        return screen == ScreensManager.Screens.ChangeMech ||
               screen == ScreensManager.Screens.ChangeEquipment;
    }
}
