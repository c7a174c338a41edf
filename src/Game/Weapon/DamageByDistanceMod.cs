/*
 * Scales a shooting weapon's base damage by the distance between the weapon's actor and the
 * target's actor. The percent goes linearly from _maxValue at zero distance down to _minValue at
 * _maxDistance and beyond.
 */
using UnityEngine;
using Game.Damage;
using Game.Actor;
namespace Game.Weapon
{
    public class DamageByDistanceMod : DamageMod
    {
        [SerializeField, Tooltip("Percent of base damage from 0 to 1.0.")]
        private float _minValue;
        [SerializeField, Tooltip("Percent of base damage from 0 to 1.0.")]
        private float _maxValue;
        [SerializeField]
        private float _maxDistance;


        public override float GetDamage(IShootingWeapon weapon, IDamageController targetDamageController)
        {
            // Without both actors there is no distance to measure, so base damage is returned.
            if( weapon.actor == null || (targetDamageController.owner is IActor) == false )
            {
                return weapon.Damage;
            }

            Vector3 bulletPoisiton = weapon.actor.position;
            Vector3 targetPosition = (targetDamageController.owner as IActor).position;
            float distance = Vector3.Distance(bulletPoisiton, targetPosition);

            // Example: with _minValue 0.2, _maxValue 1, _maxDistance 100 and distance 25, the
            // multiplier is 0.75 and the percent is 0.8, so 80% of base damage.
            float distanceMult = distance >= _maxDistance ? 0f : 1f - distance / _maxDistance;

            float finalPercent = _minValue + distanceMult * (_maxValue - _minValue);

            float finalDamage = finalPercent * weapon.Damage;

            return finalDamage;           
        }
    }
}
