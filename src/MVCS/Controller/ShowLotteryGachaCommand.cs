/*
 * Opens the screen for one gacha container. It finds the lucky happening by id, then the container
 * inside it by id, and quietly returns if either is missing. Both are rebound into the context
 * container before the screen is shown, so the screen sees this happening and container rather
 * than earlier ones. The container's GachaViewType picks the cards, wheel-of-fortune or monopoly
 * screen.
 */
namespace MVCS.Controller {
	using System;
	using Solvovel.App.MVCS.Commands;
	using Solvovel.App.MVCS.Installer;
	using Services.Happenings;
	using Zenject;
	using Model;
	using Services.Happenings.Containers;
	using GameUI;
	using Services;
	using BattleMechs.Client.Message.Gacha;

	public class ShowLotteryGachaCommand : ICommand {
		[Inject]
		private IHappeningService _happenings;
		[Inject(Id = MVCSInstallerKeys.ContextContainer)]
		private DiContainer _container;
		[Inject]
		private IScreenManager _screenManager;
		[Inject]
		private LotteryContainerQualifiedId _gachaId;

		public void Execute() {
			var lottery = _happenings.GetHappeningById<LuckyHappening>(_gachaId.HappeningId);
			if (lottery == null) {
				return;
			}

			var settings = lottery.GachaContainers.Find(x => x.Id == _gachaId.GachaContainerId);
			if (settings == null) {
				return;
			}

			// Rebinding must happen before ShowScreen, or the screen would pick up the previous
			// lottery's bindings.
			_container.Rebind<LuckyHappening>().FromInstance(lottery);
			_container.RebindId<GachaContainerSettings>(LuckyHappeningKeys.LuckyContainer).FromInstance(settings);
			switch (settings.GachaViewType) {
				case "CARDS":
					_screenManager.ShowScreen(ScreensManager.Screens.CardsLottery);
					break;
				case "WHEEL_OF_FORTUNE":
					_screenManager.ShowScreen(ScreensManager.Screens.WheelOfFortuneLottery);
					break;
				case "MONOPOLY":
					_screenManager.ShowScreen(ScreensManager.Screens.MonopolyLottery);
					break;
				// An unknown view type throws here after the two rebinds have already replaced the
				// previous bindings. For example, "SLOTS" would throw "Unsupported lottery view
				// type: SLOTS".
				default:
					throw new ArgumentException("Unsupported lottery view type: " + settings.GachaViewType);
			}
		}
	}
}
