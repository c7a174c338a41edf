/*
 * Keeps one global player actor and announces each change through InstanceChangedEvent. The setter
 * moves the destruction subscription from the old actor to the new one, and destruction of the
 * current actor resets the instance to null.
 */
using System;
using Game.Damage;


using Game.Common;
using Game.ActorNetwork;


namespace Game.Actor
{
	public static class PlayerActor
	{
		public static event Action<IActor> InstanceChangedEvent;

		public static IActor instance {
			get {
				return _instance;
			}
			set {				
				if (value == _instance) {
					return;
				}
				IDamageController damage = _instance.FindIface<IDamageController> ();
				if (damage != null) {
					damage.DestructedEvent -= InstanceDestructed;
				}
				_instance = value;
				damage = value.FindIface<IDamageController> ();
				if (damage != null) {
					damage.DestructedEvent += InstanceDestructed;
				}
				if (InstanceChangedEvent != null) {
					InstanceChangedEvent (value);
				}
			}
		}

		static void InstanceDestructed (IDamageController damageController, object damadeInfo)
		{
			instance = null;
		}

		private static IActor _instance = null;
	}
}
