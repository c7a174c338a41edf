/*
 * Checks the shared ProjectileCollisionManager, which moves added projectiles each frame and
 * reports hits and expiries to each projectile's owner through IProjectileCollisionRequester. Gun
 * records what it is told. Its one-shot Reemit flag puts a hit projectile back from inside the hit
 * callback. Retain hands out one manager that is kept alive by a count, and each test pairs its
 * Retain calls with Release calls.
 */
using System.Collections.Generic;
using Game.Weapon;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class ProjectileTests
    {
        // Stands where a particle gun stands: it owns the projectiles and hears of hits and
        // expiries.
        private class Gun : IProjectileCollisionRequester
        {
            public readonly List<string> Events = new List<string>();
            public readonly List<float> HitTimes = new List<float>();
            public readonly List<Collider> Hits = new List<Collider>();
            public bool Reemit;
            public ProjectileCollisionManager Manager;

            public void OnProjectileHit(Projectile projectile, ref RaycastHit hit)
            {
                Events.Add("hit " + projectile.id);
                Hits.Add(hit.collider);
                // The hit time is the projectile's updateTime plus the time needed to cover
                // hit.distance at its speed. The first test expects 0.1 s for a wall 10 m out at
                // 100 m/s.
                HitTimes.Add(projectile.updateTime + hit.distance / projectile.velocity.magnitude);
                if (Reemit)
                {
                    // The flag is cleared before re-adding, so only the first hit sends the
                    // projectile on.
                    Reemit = false;
                    // Position and trace start both move 0.001 of the velocity (0.1 m at 100 m/s)
                    // past the hit point. The next trace therefore begins beyond the collider just
                    // hit, and the second hit lands on the farther wall.
                    projectile.lastTraceSegmentEnd = projectile.position = hit.point + projectile.velocity * 0.001f;
                    Manager.AddProjectile(projectile);
                }
            }

            public void OnProjectileExpired(Projectile projectile)
            {
                Events.Add("expired " + projectile.id);
            }
        }

        /// <summary>
        /// The mask ~0 takes every layer. lastTraceSegmentEnd starts at the muzzle so the first
        /// trace covers the whole first step. updateTime is stamped with the current time.
        /// </summary>
        private static Projectile Shoot(Gun gun, int id, Vector3 from, Vector3 velocity, float lifetime)
        {
            return new Projectile
            {
                id = id,
                owner = gun,
                collisionLayerMask = ~0,
                position = from,
                lastTraceSegmentEnd = from,
                velocity = velocity,
                updateTime = Time.time,
                lifetime = lifetime
            };
        }

        private static Collider Wall(string name, Vector3 position)
        {
            var wall = new GameObject(name).AddComponent<Collider>();
            wall.transform.position = position;
            return wall;
        }

        [Fact]
        public void AProjectileHitsWhatLiesOnItsPathInTheFrameItGetsThere()
        {
            EngineLoop.Reset();
            var wall = Wall("wall", new Vector3(0f, 0f, 10f));
            var gun = new Gun();
            var manager = ProjectileCollisionManager.Retain();
            manager.AddProjectile(Shoot(gun, 1, Vector3.zero, new Vector3(0f, 0f, 100f), 3f));

            // 100 m/s: 2 m a frame, so the wall 10 m away is reached in the fifth frame.
            EngineLoop.RunFrames(4, 0.02f);
            Assert.Empty(gun.Events);
            EngineLoop.RunFrames(1, 0.02f);

            Assert.Equal(new[] { "hit 1" }, gun.Events);
            Assert.Same(wall, gun.Hits[0]);
            Assert.Equal(0.1f, gun.HitTimes[0], 3);

            // A hit projectile leaves the manager.
            EngineLoop.RunFrames(10, 0.02f);
            Assert.Single(gun.Events);
            ProjectileCollisionManager.Release();
        }

        [Fact]
        public void AProjectileThatHitsNothingExpiresWithItsLifetime()
        {
            EngineLoop.Reset();
            var gun = new Gun();
            var manager = ProjectileCollisionManager.Retain();
            // The lifetime is 0.1 s: four 0.02 s frames reach 0.08 s and leave it alive, and the
            // two frames after that run past it.
            manager.AddProjectile(Shoot(gun, 2, Vector3.zero, new Vector3(0f, 0f, 100f), 0.1f));

            EngineLoop.RunFrames(4, 0.02f);
            Assert.Empty(gun.Events);
            EngineLoop.RunFrames(2, 0.02f);

            Assert.Equal(new[] { "expired 2" }, gun.Events);
            ProjectileCollisionManager.Release();
        }

        [Fact]
        public void AnOwnerCanSendAProjectileOnPastWhatItHit()
        {
            EngineLoop.Reset();
            var self = Wall("self", new Vector3(0f, 0f, 1f));
            var target = Wall("target", new Vector3(0f, 0f, 5f));
            var gun = new Gun { Reemit = true };
            gun.Manager = ProjectileCollisionManager.Retain();
            gun.Manager.AddProjectile(Shoot(gun, 3, Vector3.zero, new Vector3(0f, 0f, 100f), 1f));

            // At 2 m a frame, the wall at 1 m is hit first. The projectile, sent on from just past
            // that wall, then reaches the one at 5 m within the same four frames.
            EngineLoop.RunFrames(4, 0.02f);

            Assert.Equal(new[] { "hit 3", "hit 3" }, gun.Events);
            Assert.Same(self, gun.Hits[0]);
            Assert.Same(target, gun.Hits[1]);
            ProjectileCollisionManager.Release();
        }

        [Fact]
        public void TheManagerLivesWhileAnyGunRetainsItAndDropsARemovedGunsProjectiles()
        {
            EngineLoop.Reset();
            var gun = new Gun();
            var first = ProjectileCollisionManager.Retain();
            var second = ProjectileCollisionManager.Retain();
            Assert.Same(first, second);

            first.AddProjectile(Shoot(gun, 4, Vector3.zero, new Vector3(0f, 0f, 100f), 0.05f));
            // Removing the gun drops its projectile, so the 0.05 s lifetime passes with no expiry
            // reported.
            first.Remove(gun);
            ProjectileCollisionManager.Release();
            EngineLoop.RunFrames(5, 0.02f);

            Assert.Empty(gun.Events);
            // One Retain is still outstanding, so the manager still exists; Unity's overloaded
            // equality reports it as not null.
            Assert.True(first != null);

            // The last Release brings the count to zero. After a frame the manager compares equal
            // to null, and the next Retain builds a new one.
            ProjectileCollisionManager.Release();
            EngineLoop.RunFrames(1, 0.02f);
            Assert.True(first == null);
            Assert.NotSame(first, ProjectileCollisionManager.Retain());
            ProjectileCollisionManager.Release();
        }
    }
}
