using System.Collections.Generic;
using GameUI;

namespace MVCS.Services
{
	/// <summary>
	/// Shows the menu's screens and the loading splash.
	/// </summary>
	public interface IScreenManager
	{
		UIScreen CurrentScreen { get; }

		void ShowPreviousScreen(bool useFade = true);

		void ShowScreen(ScreensManager.Screens targetScreen, Dictionary<string, string> payload = null);

		void ChangeLoadingSplashVisibility(bool isShowed);
	}
}
