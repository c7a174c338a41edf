/*
 * Keeps an aiming component in step with whichever actor holds the weapon. At Start and on every
 * ActorChangedEvent, it gives the component the actor. If the actor provides an aiming controller,
 * the component gets it, otherwise null. When both sides support it, the component also gets the
 * weapon's projectile speed.
 */
using Game.Actor;
using Game.Common;
using UnityEngine;

namespace Game.Weapon
{
    [AddComponentMenu("Game/Weapon/Aiming Controller Connector")]
	public class AimingControllerConnector : MonoBehaviour
	{
		public Weapon weapon;
		public MonoBehaviour aimingControllerComponent;

		private void Start()
		{
			weapon.ActorChangedEvent += WeaponActorChanged;
			ConnectAimingController(weapon.actor, weapon);
		}

		void WeaponActorChanged(IActor newActor, IActor oldActor, IWeapon weapon)
		{
			ConnectAimingController(newActor, weapon);
		}

		/// <summary>
		/// aimingControllerComponent must implement IActorDependent. Otherwise the as-cast yields
		/// null and the first assignment throws.
		/// </summary>
		private void ConnectAimingController(IActor actor, IWeapon weapon)
		{
			(aimingControllerComponent as IActorDependent).actor = actor;

			if (aimingControllerComponent is IAimingControllerDependent)
			{
				(aimingControllerComponent as IAimingControllerDependent).aimingController = actor is IHas<IAimingController> ? (actor as IHas<IAimingController>).iface : null;
			}

			if (aimingControllerComponent is IProjectileSpeedDependent)
			{
				var projectileSpeedDependent = (IProjectileSpeedDependent)aimingControllerComponent;

				if (weapon is IProjectileSpeedProvider)
				{
					projectileSpeedDependent.projectileSpeed = ((IProjectileSpeedProvider)weapon).projectileSpeed;
				}
			}
		}
	}
}
