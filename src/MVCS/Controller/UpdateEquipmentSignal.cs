/*
 * Argument-less signal that BindCommands ties to UpdateEquipmentCommand.
 */
namespace MVCS.Controller {
    using strange.extensions.signal.impl;

    public class UpdateEquipmentSignal : Signal {
	}
}
