/*
 * Debug editor helper that keeps a 0 to 2 speed scale for the inspector and can copy the player
 * mech's motion speed scale into it.
 */
using UnityEngine;
using Game.Core;
using Game.Actor;
using Game.Common;

public class DebugAnimMotionEditor : MonoBehaviour {

		public Mech actor;
	[Range (0, 2)]
	[SetProperty("SpeedScaleEditor")]
	public float speedScale;

		public void UpdateActor ()
		{				
				if (PlayerActor.instance != null) {
						actor = PlayerActor.instance as Mech;
			var motionComp = Iface.FindIface<IMotion>(actor);
						SpeedScaleEditor = motionComp.speedScale;
				} else {
						actor = null;
				}
		}


		public float SpeedScaleEditor {
				get {
						return speedScale;
				}
				set {
						// Only stores the value; nothing here writes it back to the motion
						// component.
						speedScale = value;			
				}
		}
		
}
