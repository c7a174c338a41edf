/*
 * Base component for strategies that compute a weapon's damage against a given target.
 */
using UnityEngine;
using Game.Damage;

namespace Game.Weapon
{
    public abstract class DamageMod : MonoBehaviour
    {
        public abstract float GetDamage(IShootingWeapon weapon, IDamageController targetDamageController);
    }
}
