/*
 * Connects the garage 3D mech list to the WeaponEquipUIScreenPart child. The list is attached
 * after activation and again when the 3D screen finishes loading, because either may happen first.
 * A non-null Payload is forwarded, and the list is detached before base deactivation.
 */
namespace GameUI
{
	public class ChangeEquipmentScreen : UIScreenWith3D<GarageUI3DScreen>
	{
		private Garage3DMechList _mechs;

		private WeaponEquipUIScreenPart EquipmentPart
		{
			get
			{
				return _childParts.Find((BaseUIScreenPart pt) => pt is WeaponEquipUIScreenPart) as WeaponEquipUIScreenPart;
			}
		}

		public override void Activate()
		{
			base.Activate();
			if (UI3DScreen != null)
			{
				EquipmentPart.AttachMechList(UI3DScreen.MechList);
				if (Payload != null)
				{
					EquipmentPart.SetPayload(Payload);
				}
			}
		}

		public override void Deactivate()
		{
			EquipmentPart.DetachMechList();
			base.Deactivate();
		}

		protected override void UI3DScreenLoaded(UI3DScreen screen)
		{
			base.UI3DScreenLoaded(screen);
			if (UI3DScreen != null)
			{
				EquipmentPart.AttachMechList(UI3DScreen.MechList);
			}
		}
	}
}
