/*
 * Describes a weapon tied to an actor: its type, its damage kind and amount, its heal limit factor
 * and the layers it can damage, plus an event raised when its actor changes.
 */
using System;
using Game.Actor;
using UnityEngine;

namespace Game.Weapon
{
    public interface IWeapon : IActorRelated
    {
        event Action<IActor, IActor, IWeapon> ActorChangedEvent;

        WeaponType WeaponType { get; }

        WeaponDamageType WeaponDamageType { get; }

        float Damage { get; }

        float HealLimitFactor { get; }

        LayerMask DamageLayerMask { get; }
    }
}
