/*
 * Rocket launcher that waits _delayEmitParticle seconds between the decision to fire and the shot,
 * raising StartShotingEvent when the wait begins. _delayedParticleShotTime is zero when no delayed
 * shot is pending and otherwise holds the firing time; MakeShot and Reload reset it and release
 * the update request.
 */
using UnityEngine;

namespace Game.Weapon
{
	public class DelayedRocketLauncher : RocketLauncher
	{
		[SerializeField]
		private float _delayEmitParticle;
		private float _delayedParticleShotTime;

		public event System.Action<IShootingWeapon> StartShotingEvent;

		public override void DoUpdate()
		{
			// Обновляем сущестующие ракеты
			if (0 < _rocketCount)
				UpdateRockets();

			if (isReloading || ammo < _ammoConsumptionPerShot)
				return;

			var currentShotTime = Time.time;
			if (_delayEmitParticle > 0f)
			{
				// Ждём задержку перед новым выстрелом
				if (Time.time < _nextShotMinTime)
					return;

				if (_delayedParticleShotTime == 0f)
				{
					// E.g. time 10 and delay 0.5 give 10.5; later frames see a nonzero value, so
					// the event fires once per pending shot.
					_delayedParticleShotTime = currentShotTime + _delayEmitParticle;
					if (StartShotingEvent != null) StartShotingEvent(this);
					// Keeps DoUpdate running during the wait; balanced by UnrequireUpdate in
					// MakeShot or Reload.
					RequireUpdate();
				}

				if (_delayedParticleShotTime > currentShotTime)
					return;
			}

			// A pending delayed shot fires even when no shots are scheduled.
			if (0 < scheduledShotCount || _delayedParticleShotTime > 0f)
				TryShot();
		}

		protected override void MakeShot()
		{
			base.MakeShot();
			if (0 < _delayedParticleShotTime)
			{
				UnrequireUpdate();
				_delayedParticleShotTime = 0f;
			}
		}

		public override void Reload(float newAmmo, bool lockShooting)
		{
			base.Reload(newAmmo, lockShooting);
			if (0 < _delayedParticleShotTime)
			{
				UnrequireUpdate();
				_delayedParticleShotTime = 0f;
			}
			scheduledShotCount = 0;
		}

		protected override void SetScheduledShotCount(int value)
		{
			// Holds the count at one while a delayed shot is pending.
			if (value == 0 && 0 < _delayedParticleShotTime)
				value = 1;
			base.SetScheduledShotCount(value);
		}
	}
}
