using System.Collections.Generic;
using UnityEngine;

namespace Game.Weapon
{
	/// <summary>
	/// Traces the projectiles of all particle weapons once a frame: each flies straight on from
	/// the end of its last traced segment; the first collider on its layers that it meets is
	/// reported to its owner as a hit, and a projectile whose lifetime runs out is reported as
	/// expired. Either way it leaves the manager (the owner may add it again). The one manager
	/// lives while any weapon retains it.
	/// </summary>
	public class ProjectileCollisionManager : MonoBehaviour
	{
		private static ProjectileCollisionManager _instance;
		private static int _retainCount;

		private List<Projectile> _projectiles = new List<Projectile>();
		private List<Projectile> _tracing = new List<Projectile>();

		public static ProjectileCollisionManager Retain()
		{
			if (_instance == null)
			{
				var managerObject = new GameObject("ProjectileCollisionManager");
				_instance = managerObject.AddComponent<ProjectileCollisionManager>();
				_retainCount = 0;
			}
			++_retainCount;
			return _instance;
		}

		/// <summary>
		/// The manager is destroyed with its last release.
		/// </summary>
		public static void Release()
		{
			if (_instance == null || --_retainCount > 0)
				return;
			Destroy(_instance.gameObject);
			_instance = null;
			_retainCount = 0;
		}

		public void AddProjectile(Projectile projectile)
		{
			_projectiles.Add(projectile);
		}

		/// <summary>
		/// Drops every projectile of the owner without telling it.
		/// </summary>
		public void Remove(IProjectileCollisionRequester owner)
		{
			_projectiles.RemoveAll(p => ReferenceEquals(p.owner, owner));
			_tracing.RemoveAll(p => ReferenceEquals(p.owner, owner));
		}

		private void Update()
		{
			TraceProjectiles(Time.time);
		}

		private void TraceProjectiles(float time)
		{
			// The projectiles of this frame are traced from a list of their own, so an owner can
			// add a projectile back while it is being told of a hit.
			var tracing = _projectiles;
			_projectiles = _tracing;
			_tracing = tracing;

			for (int i = 0; i < tracing.Count; i++)
			{
				var projectile = tracing[i];
				if (projectile == null)
					continue;

				float elapsed = time - projectile.updateTime;
				bool expires = projectile.lifetime <= elapsed;
				if (expires)
					elapsed = projectile.lifetime;

				Vector3 segmentStart = projectile.lastTraceSegmentEnd;
				Vector3 segmentEnd = projectile.position + projectile.velocity * elapsed;
				Vector3 segment = segmentEnd - segmentStart;
				float length = segment.magnitude;

				RaycastHit hit;
				if (0f < length && Physics.Raycast(segmentStart, segment / length, out hit, length, projectile.collisionLayerMask))
				{
					projectile.owner.OnProjectileHit(projectile, ref hit);
					continue;
				}

				if (expires)
				{
					projectile.owner.OnProjectileExpired(projectile);
					continue;
				}

				projectile.position = segmentEnd;
				projectile.lastTraceSegmentEnd = segmentEnd;
				projectile.lifetime -= elapsed;
				projectile.updateTime = time;
				_projectiles.Add(projectile);
			}
			tracing.Clear();
		}

		private void OnDestroy()
		{
			_projectiles.Clear();
			_tracing.Clear();
			if (_instance == this)
			{
				_instance = null;
				_retainCount = 0;
			}
		}
	}
}
