/*
 * Uses the same attach and detach pattern for the MechsSwitchUIScreenPart child found through
 * garage. The 3D mech list is attached on activation or on 3D load, whichever finds it ready.
 * Payload is passed even when it is null.
 */
namespace GameUI
{
	public class ChangeMechScreen : UIScreenWith3D<GarageUI3DScreen>
	{
		protected override void UI3DScreenLoaded(UI3DScreen screen)
		{
			base.UI3DScreenLoaded(screen);
			if (UI3DScreen != null)
			{
				garage.AttachMechList(UI3DScreen.MechList);
			}
		}

		public override void Deactivate()
		{
			garage.DetachMechList();
			base.Deactivate();
		}

		public override void Activate()
		{
			base.Activate();
			if (UI3DScreen != null)
			{
				garage.AttachMechList(UI3DScreen.MechList);
			}
			garage.SetPayload(Payload);
		}

		public MechsSwitchUIScreenPart garage
		{
			get
			{
				return _childParts.Find((BaseUIScreenPart pt) => pt is MechsSwitchUIScreenPart) as MechsSwitchUIScreenPart;
			}
		}
	}
}
