/*
 * On each pulse, collects colliders inside a sphere around the actor whose radius and layer mask
 * come from the HealthAffector's weapon. It then applies the effect to the damage controller of
 * every hit unit, all under one process id.
 */
using Game.Common;
using Game.Damage;
using UnityEngine;

namespace Game.Abilities.Components.Health
{
    public class SphereTargetSelector : TargetSelector
    {
        /// <summary>
        /// When false, damage controllers flagged as shields are skipped.
        /// </summary>
        [SerializeField] private bool _affectShields = true;

        public override void AffectHealth(int serverShotTime)
        {
            Vector3 actorPosition = _actor.position;
            Collider[] colliders = Physics.OverlapSphere(actorPosition, _healthAffector.MaxRange, _healthAffector.LayerMask);
            // One id is generated per pulse and shared by every target hit in it.
            int damageProcessId = DamageController.GenDamageProcessId();

            foreach (Collider coll in colliders)
            {
                // A unit with several overlapping colliders is found once per collider, so Affect
                // may be called more than once for it with the same process id.
                IHitable hitUnit = Iface.FindIface<IHitable>(coll.gameObject);
                if (hitUnit != null)
                {
                    IDamageController dController = hitUnit.damageController;
                    if (dController != null)
                    {
                        if (!_affectShields && dController.IsShield)
                        {
                            continue;
                        }
                        _healthAffector.Affect(dController, damageProcessId, serverShotTime);
                    }
                }
            }
        }
    }
}
