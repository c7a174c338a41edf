using UnityEngine;

namespace Game.Weapon
{
	/// <summary>
	/// A projectile traced by the collision manager: it flies straight at its velocity from
	/// lastTraceSegmentEnd, and lifetime is what is left of its flight at updateTime.
	/// </summary>
	public class Projectile
	{
		public int id;
		public IProjectileCollisionRequester owner;
		public int collisionLayerMask;
		public Vector3 position;
		public Vector3 velocity;
		public Vector3 lastTraceSegmentEnd;
		public float updateTime;
		public float lifetime;
		public int serverShotTime;
	}
}
