/*
 * Runs a shooting weapon's update from the late-update queue: StartUpdate and StopUpdate add and
 * remove it, and DoLateUpdate forwards to DoUpdate.
 */
using UnityEngine;

using Game.AnimActor;
using Game.Common;
using Game.Actor;
using Game.Damage;
using Game.Equipment;
using Game.Weapon;

namespace Game.Weapon
{
	public class UpdatableShootingWeapon : ShootingWeapon, ILateUpdatable
	{
		public UpdatableShootingWeapon() { }

		protected override void RemoveComponent()
		{
			base.RemoveComponent();
			UpdateQueue.RemoveFromLateUpdateQueue(this);
		}

		protected override void StartUpdate()
		{
			UpdateQueue.AddToLateUpdateQueue(this);
		}

		protected override void StopUpdate()
		{
			UpdateQueue.RemoveFromLateUpdateQueue(this);
		}

		#region ILateUpdatable
		/// <summary>
		/// The ILateUpdatable next and prev links are stored as plain auto-properties.
		/// </summary>
		ILateUpdatable ILateUpdatable.next { get; set; }
		ILateUpdatable ILateUpdatable.prev { get; set; }
		public void DoLateUpdate()
		{
			DoUpdate();
		}
		#endregion
	}
}
