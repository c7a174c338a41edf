/*
 * Argument-less signal, bound as one shared instance by the menu installer.
 */
namespace MVCS.Controller {
	using strange.extensions.signal.impl;
	using BattleMechs.Client.Message.Restricted;

	using MVCS.Services.Chests;
	using BattleMechs.Client;

	public class ChestStatusChanged : Signal {
	}
}
