namespace MVCS.Controller {
	using strange.extensions.signal.impl;
	
	/// <summary>
	/// Signal carrying the qualified id of the gacha container to open.
	/// </summary>
	public class ShowLotteryGachaSignal : Signal<LotteryContainerQualifiedId> {
	}
}
