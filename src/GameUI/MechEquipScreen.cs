/*
 * Runs the mech equipment screen with its 3D scene. Each activation adds the start-match part. The
 * equip-slots part is linked to the 3D mech list both when the 3D screen loads and on activation,
 * whichever comes later.
 */
using Game.Core;
using GameUI;
using UnityEngine;

namespace GameUI
{
    public class MechEquipScreen : UIScreenWith3D<GarageUI3DScreen>
    {
        protected override void UI3DScreenLoaded(UI3DScreen screen)
        {
            base.UI3DScreenLoaded(screen);

            if (UI3DScreen != null)
            {
                Garage.AttachMechList(UI3DScreen.MechList);
            }
        }

        public override void Activate()
        {
            AddChildPart(MenuContext.CoreGameUI.UIRoot.PanelsContainer.Get<StartMatchScreenPart>());
            base.Activate();

            if (UI3DScreen != null)
            {
                Garage.AttachMechList(UI3DScreen.MechList);
            }
        }

        /// <summary>
        /// Looks up the first equip-slots part in the child parts on each access; null when there
        /// is none.
        /// </summary>
        private EquipSlotsUIScreenPart Garage => _childParts.Find(pt => pt is EquipSlotsUIScreenPart) as EquipSlotsUIScreenPart;
    }
}
