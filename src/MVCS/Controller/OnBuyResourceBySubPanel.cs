/*
 * Argument-less signal, bound as one shared instance by the menu installer.
 */
namespace MVCS.Controller {
	using strange.extensions.signal.impl;

    public class OnBuyResourceBySubPanel : Signal {
	}
}
