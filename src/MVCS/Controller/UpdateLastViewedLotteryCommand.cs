/*
 * Stores the given lottery id in the context container under the SelectedGachaContainer id.
 * RebindId replaces whatever id was stored there before.
 */
namespace MVCS.Controller {
	using Zenject;
	using Solvovel.App.MVCS.Commands;
	using Solvovel.App.MVCS.Installer;
	using Model;

	public class UpdateLastViewedLotteryCommand : ICommand {
		[Inject(Id = MVCSInstallerKeys.ContextContainer)]
		private DiContainer _container;
		[Inject]
		private string _lotteryId;

		public void Execute() {
			_container.RebindId<string>(LuckyHappeningKeys.SelectedGachaContainer).FromInstance(_lotteryId);
		}
	}
}
