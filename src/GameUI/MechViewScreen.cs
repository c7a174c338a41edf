/*
 * When its 3D scene loads, gives the scene's workshop controller to the mech view part, so that
 * part can drive the 3D mech view.
 */
using Game.Core;
using GameUI;
using UnityEngine;
using MVCS.Controller;

namespace GameUI
{
    public class MechViewScreen : UIScreenWith3D<MechViewUI3DScreen>
	{
		protected override void UI3DScreenLoaded(UI3DScreen screen)
		{
			base.UI3DScreenLoaded(screen);
			
			if(UI3DScreen != null)		
            {
                garage.Set3DMechView((screen as MechViewUI3DScreen).WorkshopController);
            }			
		}
		
		public MechViewUIScreenPart garage
		{
			// Returns the first MechViewUIScreenPart among the child parts, or null when there is
			// none.
			get{return _childParts.Find(pt => pt is MechViewUIScreenPart) as MechViewUIScreenPart;}
		}		
	}
}
