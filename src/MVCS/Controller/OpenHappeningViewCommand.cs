/*
 * Opens the entry point of the happening with the injected preset type, but only when such a
 * happening exists and is active. A Permanent happening opens the permanent gacha screen. A
 * Lottery happening dispatches ShowLotteryListSignal, which loads and shows the lottery list. Any
 * other preset type, or a missing or inactive happening, does nothing.
 */
namespace MVCS.Controller {
	using Zenject;
	using Solvovel.App.MVCS.Commands;
	using GameUI;
	using Services.Happenings;
	using Services.Happenings.Containers;
	using Model;
	using Solvovel.App.Utils.Extensions;


	public class OpenHappeningViewCommand : ICommand {

		[Inject]
		private ShowLotteryListSignal _showLotteryListSignal;

		[Inject]
		private IHappeningService _happenings;

		[Inject]
		private HappeningPreset.Type _presetType;
		
		public void Execute() {
			var happening = _happenings.GetHappeningByPreset<IHappening>(_presetType);
			var enableActivity = happening != null && happening.IsActive();

			if (enableActivity) {
				OpenEntryPoint(happening);
			}
		}

		private void OpenEntryPoint(IHappening happening) {
			// Switches on the found happening's own preset type, which comes from the lookup by
			// _presetType.
			switch (happening.Settings.PresetType)
			{
				case HappeningPreset.Type.Permanent:
					GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.PermanentGacha);
					break;
				case HappeningPreset.Type.Lottery:
					_showLotteryListSignal.Dispatch();
					break;
			}
		}

	}
}
