/*
 * Reports whether a tagged energy shield on the parent mech has more than a set fraction of its
 * health, or less when inverted. If the shield system is missing on enable, the listener waits for
 * the owner's added event instead.
 */
using Game.Weapon;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Game.Abilities.ListeningComponents
{
    public class EnergyShieldHpConditionListener : ConditionListener
    {
        [SerializeField] private string _shieldTag;
        [SerializeField, Range(0f, 1f)] private float _greaterThan;
        [SerializeField] private bool _inverse;

        private IEnergyShieldOwner _shieldOwner;
        private EnergyShieldSystem _shieldSystem;

        private void Awake()
        {
            var mech = GetComponentInParent<Mech>();
            _shieldOwner = mech != null ? Common.Iface.FindIface<IEnergyShieldOwner>(mech) : null;
        }

        private void OnEnable()
        {
            if (_shieldOwner == null)
            {
                return;
            }

            var systemSet = _shieldOwner.GetShieldSystem(_shieldTag).May(SetShieldSystem);
            if (!systemSet)
            {
                _shieldOwner.ShieldSystemAdded += SetShieldSystem;
            }
        }

        private void OnDisable()
        {
            if (_shieldOwner != null)
            {
                _shieldOwner.ShieldSystemAdded -= SetShieldSystem;
            }

            if (_shieldSystem != null)
            {
                _shieldSystem.ShieldStateChanged -= OnShieldStateChanged;
                _shieldSystem = null;
            }
        }

        /// <summary>
        /// Ignores the current system and systems with another tag, since the added event reports
        /// every new system; a swap moves the subscription and re-evaluates at once.
        /// </summary>
        private void SetShieldSystem(EnergyShieldSystem system)
        {
            if (_shieldSystem == system || system.ShieldTag != _shieldTag)
            {
                return;
            }

            if (_shieldSystem != null)
            {
                _shieldSystem.ShieldStateChanged -= OnShieldStateChanged;
            }

            _shieldSystem = system;
            _shieldSystem.ShieldStateChanged += OnShieldStateChanged;
            OnShieldStateChanged(_shieldSystem);
        }

        private void OnShieldStateChanged(EnergyShieldSystem shield)
        {
            // Fraction of full health, e.g. 30 of 120 is 0.25; with a threshold of 0.5 the
            // condition is off, or on when inverted. A value exactly at the threshold is off in
            // both modes.
            var hp = shield.Hp / shield.MaxHp;
            ChangeState(_inverse ? hp < _greaterThan : hp > _greaterThan);
        }
    }
}
