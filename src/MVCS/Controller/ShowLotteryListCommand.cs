/*
 * Shows the list of lotteries in the active Lottery happening and returns quietly if there is
 * none. It shows the loading splash and loads the happening's gacha containers asynchronously; a
 * load error shows an error popup. When loading is done, ShowScreen hides the splash. It then
 * either rebinds the happening and opens the list screen, or, with zero containers, shows a popup
 * saying lotteries are absent.
 */
namespace MVCS.Controller
{
	using System;
	using Zenject;
	using Solvovel.App.MVCS.Commands;
	using Solvovel.App.MVCS.Installer;
	using Services.Happenings;
	using Model;
	using Services.Happenings.Containers;
	using GameUI;
	using Services;
	using Game.Localization;

	public class ShowLotteryListCommand : ICommand
	{
		[Inject]
		private IHappeningService _happenings;

		[Inject(Id = MVCSInstallerKeys.ContextContainer)]
		private DiContainer _container;

		[Inject]
		private IScreenManager _screenManager;

		public void Execute()
		{
			var happening = _happenings.GetActiveHappeningByPreset<LuckyHappening>(HappeningPreset.Type.Lottery);
			if (happening == null)
			{
				return;
			}

			_screenManager.ChangeLoadingSplashVisibility(true);
			happening.LoadGachaContainers().Catch(e =>
			{
				ErrorPopup.Create(Localization.GetText("Loading error"));
			})
			.Done(() => ShowScreen(happening));
		}

		private void ShowScreen(LuckyHappening happening)
		{
			_screenManager.ChangeLoadingSplashVisibility(false);
			// With zero containers loaded there is nothing to list, so a simple popup is shown
			// instead of the screen.
			var haveLotteries = happening.GachaContainers.Count > 0;
			if (haveLotteries)
			{
				ShowLotteryList(happening);
			}
			else
			{
				UniversalPopup.CreateSimple(Localization.GetText("gacha/lucky/lotteries_absent"));
			}
		}

		private void ShowLotteryList(LuckyHappening happening)
		{
			// The happening is rebound before the list screen opens, so the screen receives this
			// happening.
			_container.Rebind<LuckyHappening>().FromInstance(happening);
			_screenManager.ShowScreen(ScreensManager.Screens.LotteryList);
		}
	}
}
