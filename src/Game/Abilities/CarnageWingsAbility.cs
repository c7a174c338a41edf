/*
 * A duration-based ability that, on each state update, switches an EffectCharge on for the
 * ability's duration or off with a fixed argument. It also shows or hides extra objects to match
 * the active flag, and supplies a default name and icon when none are configured.
 */
using UnityEngine;

namespace Game.Abilities
{
    public class CarnageWingsAbility : NetworkAbilityWithDuration
    {
        [SerializeField] private EffectCharge chargeComponent;
        [SerializeField] private GameObject[] _additionalGameObjects;

        protected override void UpdateState()
        {
            base.UpdateState();

            if (chargeComponent != null)
            {
                if (active)
                {
                    // Passes the configured ability duration to the charge effect when activating.
                    chargeComponent.SetActive(true, _duration);
                }
                else
                {
                    chargeComponent.SetActive(false, 1.0f);
                }
            }

            // Null entries are skipped; every other object follows the active flag.
            for (int i = 0; i < _additionalGameObjects.Length; i++)
            {
                if (_additionalGameObjects[i] != null)
                {
                    _additionalGameObjects[i].SetActive(active);
                }
            }
        }

        public override string GetAbilityName()
        {
            // A configured name takes priority; otherwise the built-in name is returned.
            if (!string.IsNullOrEmpty(_name))
                return _name;

            return "Carnage ability";
        }

        public override string GetAbilityIcon()
        {
            if (!string.IsNullOrEmpty(_icon))
                return _icon;

            return "ch_Carnage";
        }
    }
}
