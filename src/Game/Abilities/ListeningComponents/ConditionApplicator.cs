/*
 * Combines several condition listeners under an any, all or none rule, and calls TurnOn or TurnOff
 * on the subclass as the combined result changes.
 */
using System;
using UnityEngine;

namespace Game.Abilities.ListeningComponents
{
    public abstract class ConditionApplicator : MonoBehaviour
    {
        private enum MatchConditions
        {
            Any,
            All,
            None
        }

        [SerializeField] private ConditionListener[] _conditions;
        [SerializeField] private MatchConditions _match;
        private bool _isTurnedOn;

        protected abstract void TurnOn();
        protected abstract void TurnOff();

        private void OnEnable()
        {
            for (int i = 0, size = _conditions.Length; i != size; i++)
            {
                _conditions[i].Changed += OnListenerStateChanged;
            }
            // Applies the result on every enable even if unchanged, so the subclass is back in
            // sync after being re-enabled.
            _isTurnedOn = EvaluateConditions();
            SwitchState();
        }

        private void OnDisable()
        {
            for (int i = 0, size = _conditions.Length; i != size; i++)
            {
                _conditions[i].Changed -= OnListenerStateChanged;
            }
        }

        private void OnListenerStateChanged()
        {
            // Switches only when the combined result flips, so listener changes that leave it the
            // same cause no call.
            if (_isTurnedOn != EvaluateConditions())
            {
                _isTurnedOn = !_isTurnedOn;
                SwitchState();
            }
        }

        private bool EvaluateConditions()
        {
            switch (_match)
            {
                case MatchConditions.All:
                    // With no listeners, All and None both yield true and Any yields false.
                    return Array.TrueForAll(_conditions, c => c.IsTurnedOn);
                case MatchConditions.Any:
                    return Array.Exists(_conditions, c => c.IsTurnedOn);
                case MatchConditions.None:
                    return Array.TrueForAll(_conditions, c => !c.IsTurnedOn);
            }

            return false;
        }

        private void SwitchState()
        {
            if (_isTurnedOn)
            {
                TurnOn();
            }
            else
            {
                TurnOff();
            }
        }
    }
}
