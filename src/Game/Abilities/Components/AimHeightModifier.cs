/*
 * Raises the mech's aim point height by _modifier on Activate and lowers it by the same amount on
 * Deactivate, so paired calls restore the original height; nothing happens when the actor is not a
 * Mech.
 */
using UnityEngine;

namespace Game.Abilities.Components
{
    public class AimHeightModifier : AbilityComponent
    {
        [SerializeField] private float _modifier;
        private Mech _mech;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            // Null when the actor is not a Mech, which turns both Activate and Deactivate into
            // no-ops.
            _mech = ability.actor as Mech;
        }

        public override void Activate()
        {
            if (_mech != null)
            {
                _mech.aimPointHeight += _modifier;
            }
        }

        public override void Deactivate()
        {
            if (_mech != null)
            {
                _mech.aimPointHeight -= _modifier;
            }
        }
    }
}
