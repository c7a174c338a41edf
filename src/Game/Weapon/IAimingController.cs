/*
 * Aiming contract: a settable direction alongside a read-only current direction, aiming and aimed
 * flags, and an event carrying a bool and the actor.
 */
using System;
using Game.Actor;
using UnityEngine;

namespace Game.Weapon
{
    public interface IAimingController
    {
        Vector3 direction
        {
            get;
            set;
        }

        Vector3 currentDirection
        {
            get;
        }

        bool isAiming
        {
            get;
            set;
        }

        bool isAimed
        {
            get;
        }

        event Action<bool, IActor> AimingStateChangedEvent;
    }
}
