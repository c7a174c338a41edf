/*
 * A rocket launcher whose rockets are flagged as swarm once they come within the release distance
 * of their target. From then on, each update restores the velocity a rocket had before the base
 * update.
 */
using UnityEngine;

namespace Game.Weapon {
	public class SwarmRocketLauncher : RocketLauncher {
		[SerializeField]
		private float _swarmReleaseDistanceToTarget;

		protected override bool UpdateRocket (ref ParticleSystem.Particle rocketParticle, ref RaycastHit hit, Rocket rocket) {
			var velocity = rocketParticle.velocity;
			var isExplode = base.UpdateRocket(
				ref rocketParticle, ref hit, rocket);

			var position = rocketParticle.position;
			var targetPosition = rocket.targetPosition;

			if (Vector3.Distance(targetPosition, position)
				< _swarmReleaseDistanceToTarget || rocket.isSwarm) {

				rocket.isSwarm = true;
				// Only velocity is restored; the base update's position change and explode result
				// still stand.
				rocketParticle.velocity = velocity;
			}

			return isExplode;
		}
	}
}
