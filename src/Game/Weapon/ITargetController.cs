/*
 * Holds the current aim target with a change event, switches target detection on and off, and
 * measures distance and direction to a target from the origin. The CalculateTargetParameters
 * overloads each take the inverse of a projectile speed and differ in which target or start
 * position they use. Separate detect and weapon distances let a target be detected while still out
 * of weapon range.
 */
using System;
using UnityEngine;

namespace Game.Weapon
{
    /// <summary>
    /// Finds and follows the actor's target and measures the aim at it.
    /// </summary>
    public interface ITargetController
    {
        IAimTarget target { get; set; }
        event Action<IAimTarget> TargetChangedEvent;
        bool isDetectTargetEnabled { get; set; }
        float distanceToTarget { get; }
        float GetBaseTargetParameters(out Vector3 directionToTarget);
        float CalculateTargetParameters(float invProjectileSpeed, out Vector3 direction);
        float CalculateTargetParameters(float invProjectileSpeed, Vector3 position, out Vector3 direction);
        float CalculateTargetParameters(IAimTarget target, float invProjectileSpeed, out Vector3 direction);
        float maxDetectDistance { get; set; }
        float maxWeaponDistance { get; set; }
        bool isTargetInWeaponRange { get; }
        IAimingController aimingController { get; set; }
        Transform originTransform { get; set; }
        Vector3 originPosition { get; }
    }
}
