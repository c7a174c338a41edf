/*
 * An argument-less signal that opens the lottery list, and a signal that carries a happening
 * preset type.
 */
namespace MVCS.Controller {
	using MVCS.Services.Happenings;
	using strange.extensions.signal.impl;

	public class ShowLotteryListSignal : Signal {
	}

	public class OpenHappeningViewSignal : Signal<HappeningPreset.Type> {
		/// <summary>
		/// Convenience overload that dispatches the given happening's own preset type.
		/// </summary>
		public void Dispatch(Services.Happenings.Containers.IHappening happening) {
			Dispatch(happening.Settings.PresetType);
		}
	}
}
