/*
 * Builds the chain of targets a bounce shot will hit, starting from the first hitable and moving
 * through members of the hit actor's team. At each step it measures distances from the current
 * actor's aim point and sorts the in-range candidates by a weight that favours closer and less
 * often hit enemies. It then takes the first candidate that a raycast shows can be reached with
 * nothing else in between. Shields met on the way can add extra entries and, depending on the
 * settings, use up bounces. All options and the growing result live in a TraceConfig that the
 * helper methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.ActorTools;
using Game.Common;
using Game.Core;
using Game.Damage;
using Game.Team;
using UnityEngine;

namespace Game.Weapon.Shocktrain
{
    public static class ShocktrainTraceCalculator
    {
        private class TraceConfig
        {
            public Queue<IHitable> Trace;
            public List<EnemyProperties> EnemyTeam;

            public float MaxSqrDistance;
            public bool TargetMustBeUniq;

            public int BounceCount;
            public bool ShieldIsBounceTarget;
            public bool IgnoreShieldsOfOwnerAfterTowerHit;
            
            public bool IgnoreStealth;
            public bool IgnoreOwnerAfterShield;
            
            public int CollisionMask;
            public RaycastHit[] RaycastHitBuffer;
        }

        /// <summary>
        /// Holds the state of one candidate. InRange and PercentOfMaxSrqDistance are recomputed
        /// from the current position at every step, while HitCount only grows.
        /// </summary>
        private class EnemyProperties
        {
            public BaseCombatActor Actor;
            public float PercentOfMaxSrqDistance;
            public int HitCount;
            public bool InRange;

            private readonly float _weightCoeff;

            public EnemyProperties(BaseCombatActor actor, float weightCoeff)
            {
                Actor = actor;
                _weightCoeff = weightCoeff;
                HitCount = 0;
            }

            float GetEnemyWeight()
            {
                // Example: a closeness of 0.75 with a coefficient of 2 and one earlier hit gives
                // 0.375. A coefficient of 1 never penalises repeat hits.
                return PercentOfMaxSrqDistance / Mathf.Pow(_weightCoeff, HitCount);
            }

            public static int EnemyComparer(EnemyProperties a, EnemyProperties b)
            {
                // The arguments are compared in swapped order, so sorting puts the heaviest weight
                // first.
                return b.GetEnemyWeight().CompareTo(a.GetEnemyWeight());
            }
        }
        
        public static Queue<IHitable> CalculateTrace(int shooterLayer, int collisionMask, IHitable hitable, int maxBounceCount, float maxDistance, bool uniqTarget, bool shieldIsBounceTarget,
        bool ignoreShieldsOfOwnerAfterTowerHit,
        bool ignoreOwnerAfterShield, float weightCoeff, bool ignoreStealth)
        {
            if (hitable == null)
                return new Queue<IHitable>(0);

            var hittedActor = hitable.owner as BaseCombatActor;

            // A hit on an actor that shares the shooter's layer yields an empty trace and no
            // bounces.
            if (shooterLayer == hittedActor.gameObject.layer)
                return new Queue<IHitable>(0);

            // Keeps the coefficient non-zero so that the Pow divisor in GetEnemyWeight is never
            // zero.
            if (Mathf.Abs(weightCoeff) < float.Epsilon)
                weightCoeff = float.Epsilon;
            
            bool isHittedShield = hitable.damageController.IsShield;

            var team = hittedActor.Team.Members;

            var traceConfig = new TraceConfig
            {
                MaxSqrDistance = maxDistance * maxDistance,
                TargetMustBeUniq = uniqTarget,
                ShieldIsBounceTarget = shieldIsBounceTarget,
                IgnoreShieldsOfOwnerAfterTowerHit = ignoreShieldsOfOwnerAfterTowerHit,
                Trace = new Queue<IHitable>(maxBounceCount),
                EnemyTeam = new List<EnemyProperties>(team.Count),
                IgnoreStealth = ignoreStealth,
                IgnoreOwnerAfterShield = ignoreOwnerAfterShield,
                CollisionMask = collisionMask,
                RaycastHitBuffer = new RaycastHit[10]
            };
            EnemyProperties owner = null;
            foreach (var member in team)
            {
                var memberCombatActor = member as BaseCombatActor;
                bool isHittedEnemy = false;
                if (object.ReferenceEquals(hittedActor, memberCombatActor))
                {
                    // With unique targets, the directly hit actor is left out of the candidates.
                    // The exception is a first hit on its shield: the actor then stays so later
                    // steps can still reach it.
                    bool isNeedSkipHittedActor = uniqTarget && !isHittedShield;
                    if (memberCombatActor == null || isNeedSkipHittedActor)
                        continue;
                    isHittedEnemy = true;
                }

                if (traceConfig.IgnoreStealth && memberCombatActor.stealth)
                    continue;

                var enemy = new EnemyProperties(memberCombatActor, weightCoeff);

                if (isHittedEnemy)
                {
                    owner = enemy;
                }

                traceConfig.EnemyTeam.Add(enemy);
            }

            // The first hitable always heads the trace, and Bounce in Shocktrain uses it only as
            // the starting point.
            AddHitableToTrace(hitable, owner, traceConfig, traceConfig.IgnoreOwnerAfterShield);

            if (traceConfig.EnemyTeam.Count > 0)
            {
                traceConfig.BounceCount = maxBounceCount;
                var currentActor = hittedActor;
                // BounceCount is read on every pass because shield hits in AddHitableToTrace can
                // lower it while the loop runs.
                for (int i = 0; i < traceConfig.BounceCount; ++i)
                {
                    EnemyProperties hittedEnemy;
                    if (!CalculateNextBounce(currentActor, out hittedEnemy, traceConfig))
                        break;

                    currentActor = hittedEnemy.Actor;
                }
            }

            return traceConfig.Trace;
        }

        
        private static bool CalculateNextBounce(BaseCombatActor currentActor, out EnemyProperties nextActor,
            TraceConfig traceConfig)
        {
            CalculateRange(currentActor.aimPoint, traceConfig);

            // Iterates over a copy because a successful hit may remove the enemy from EnemyTeam.
            // The list is already sorted, so the first reachable in-range enemy is also the
            // heaviest one.
            foreach (var enemy in traceConfig.EnemyTeam.ToList())
            {
                if (!enemy.InRange)
                    continue;

                if (CanHitActor(currentActor, enemy, traceConfig))
                {
                    nextActor = enemy;
                    return true;
                }
            }

            nextActor = null;
            return false;
        }

        private static void CalculateRange(Vector3 position, TraceConfig traceConfig)
        {
            foreach (var enemy in traceConfig.EnemyTeam)
            {
                // An enemy standing exactly at the current position is marked out of range, so the
                // current actor is never chosen as its own next target.
                if (enemy.Actor.aimPoint == position)
                {
                    enemy.InRange = false;
                    continue;
                }

                var relativeSquaredRange = (enemy.Actor.aimPoint - position).sqrMagnitude;
                enemy.InRange = relativeSquaredRange <= traceConfig.MaxSqrDistance;
                // Example: with a 1000 radius, an enemy 500 away scores 1 - 250000/1000000 = 0.75.
                // Nearer enemies score higher, and enemies out of range score below zero.
                enemy.PercentOfMaxSrqDistance = 1 - relativeSquaredRange / traceConfig.MaxSqrDistance;
            }

            traceConfig.EnemyTeam.Sort(EnemyProperties.EnemyComparer);
        }

        private static bool CanHitActor(BaseCombatActor currentActor, EnemyProperties toActor,
            TraceConfig traceConfig)
        {
            int hitCount = GameCoreUtils.RaycastNonAlloc(currentActor.aimPoint, 
                toActor.Actor.aimPoint, ref traceConfig.RaycastHitBuffer, traceConfig.CollisionMask, false);

            // Hits are visited nearest first, so the first object along the line decides the
            // outcome.
            int[] indexes = GameCoreUtils.SortArrayIndexes(hitCount, (int a, int b) =>
            {
                return traceConfig.RaycastHitBuffer[a].distance.CompareTo(traceConfig.RaycastHitBuffer[b].distance);
            });
            for (var i = 0; i < hitCount; i++)
            {
                var hitInfo = traceConfig.RaycastHitBuffer[indexes[i]];
                var hitable = hitInfo.collider.gameObject.FindIface<IHitable>();
                // A collider without an IHitable blocks the line and ends the search with false.
                if (hitable == null)
                    break;
              
                bool isHittedShield = hitable.damageController.IsShield;
                // The current actor's own shield can be passed through. It is either skipped or
                // added to the trace without its owner, and the search goes on.
                if (object.ReferenceEquals(hitable.owner, currentActor) && isHittedShield)
                {
                    if (traceConfig.IgnoreShieldsOfOwnerAfterTowerHit)
                        continue;
                    
                    AddHitableToTrace(hitable, toActor, traceConfig, true);
                }
                else
                {
                    if (object.ReferenceEquals(hitable.owner, toActor.Actor))
                    {
                        AddHitableToTrace(hitable, toActor, traceConfig, traceConfig.IgnoreOwnerAfterShield);
                        return true;
                    }

                    // Any other hitable standing in front of the target blocks the bounce.
                    return false;
                }
            }

            return false;
        }

        private static void AddHitableToTrace(IHitable hitable, EnemyProperties enemy, TraceConfig traceConfig, bool ignoreOwnerIfShield)
        {
            traceConfig.Trace.Enqueue(hitable);

            // For a shield, the owner's own hitable is queued right after it unless
            // ignoreOwnerIfShield is set, so the bolt carries on to the hull. With
            // ShieldIsBounceTarget, the shield also uses up one bounce.
            if (hitable.damageController.IsShield)
            {
                if (!ignoreOwnerIfShield)
                {
                    var owner = hitable.owner.FindIface<IHitable>();
                    traceConfig.Trace.Enqueue(owner);
                }

                if (traceConfig.ShieldIsBounceTarget)
                {
                    traceConfig.BounceCount--;
                }
            }

            // Unique mode drops the enemy from the candidates for good. Otherwise its HitCount
            // rises, which lowers its weight for later steps. enemy can be null for the first hit,
            // in which case Remove finds nothing.
            if (traceConfig.TargetMustBeUniq)
            {
                traceConfig.EnemyTeam.Remove(enemy);
            }
            else if (enemy != null)
            {
                enemy.HitCount++;
            }
        }
    }
}
