/*
 * Reloads the garage, then the equipment. A failure at either step shows a no-connection popup
 * that offers Player.Reload.
 */
namespace MVCS.Controller {
    using GameUI;
    using Solvovel.App.MVCS.Commands;

    public class UpdateEquipmentCommand : ICommand {
		public void Execute() {
			Player.garage.Load(
				() => Player.equipment.LoadEquipment(
					null, 
					info => ErrorPopup.CreateNoConnection(Player.Reload)), 
				info => ErrorPopup.CreateNoConnection(Player.Reload));
		}
    }
}
