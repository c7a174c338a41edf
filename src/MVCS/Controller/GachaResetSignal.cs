/*
 * Signal carrying one gacha container's settings, bound as one shared instance.
 */
namespace MVCS.Controller {
	using strange.extensions.signal.impl;
	using BattleMechs.Client.Message.Gacha;

	public class GachaResetSignal : Signal<GachaContainerSettings> {
	}
}
