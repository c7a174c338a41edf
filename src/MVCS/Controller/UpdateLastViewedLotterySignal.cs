/*
 * Signal carrying a lottery id string for UpdateLastViewedLotteryCommand.
 */
namespace MVCS.Controller {
	using strange.extensions.signal.impl;

	public class UpdateLastViewedLotterySignal : Signal<string> {
	}
}
