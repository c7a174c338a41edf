/*
 * Runs the garage screen and its 3D scene. Back offers to quit the application. Each activation
 * adds the start-match, recommendation and chat parts. The hangar part is linked to the 3D mech
 * list both when the 3D screen loads and on activation, so the order in which the two happen does
 * not matter. Deactivation unlinks it.
 */
using Game.Core;
using GameUI;
using UnityEngine;

namespace GameUI
{
    public class GarageScreen : UIScreenWith3D<GarageUI3DScreen>
    {
        public override void OnBackPressed()
        {
            MenuContext.CoreGameUI.ShowQuitApplicationPopup(Application.Quit);
        }

        protected override void UI3DScreenLoaded(UI3DScreen screen)
        {
            base.UI3DScreenLoaded(screen);

            if (UI3DScreen != null)
            {
                // Covers the case where the 3D screen finishes loading after Activate.
                Garage.AttachMechList(UI3DScreen.MechList);
            }
        }

        public override void Activate()
        {
            // These go into the submissive list, which Deactivate clears, so adding them again on
            // each activation does not pile up duplicates.
            AddChildPart(MenuContext.CoreGameUI.UIRoot.PanelsContainer.Get<StartMatchScreenPart>());
            AddChildPart(MenuContext.CoreGameUI.UIRoot.PanelsContainer.Get<RecommendationUIScreenPart>());
            AddChildPart(MenuContext.CoreGameUI.UIRoot.PanelsContainer.Get<ChatScreenPart>());

            base.Activate();

            // Covers the case where the 3D screen was already loaded before activation.
            if (UI3DScreen != null)
            {
                Garage.AttachMechList(UI3DScreen.MechList);
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            Garage.DetachMechList();
        }

        /// <summary>
        /// Looks up the first hangar part in the serialized child parts on each access; null when
        /// there is none.
        /// </summary>
        private HangarViewUIScreenPart Garage => _childParts.Find(pt => pt is HangarViewUIScreenPart) as HangarViewUIScreenPart;
    }
}
