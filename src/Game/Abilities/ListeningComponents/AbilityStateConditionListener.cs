/*
 * Turns its condition on whenever the linked ability's current state is one of the listed states,
 * re-checking on every state change.
 */
using Game.Abilities.States;
using UnityEngine;

namespace Game.Abilities.ListeningComponents
{
    public class AbilityStateConditionListener : ConditionListener
    {
        [SerializeField] private NetworkAbilityCustomizable _ability;
        [SerializeField] private AbilityState[] _activeStates;

        private void OnEnable()
        {
            if (_ability != null)
            {
                _ability.StateChanged += OnAbilityStateChanged;
                // Evaluates the current state immediately so the condition is right before the
                // first change arrives.
                OnAbilityStateChanged(null, _ability.CurrentState);
            }
        }

        private void OnDisable()
        {
            if (_ability != null)
            {
                _ability.StateChanged -= OnAbilityStateChanged;
            }
        }

        private void OnAbilityStateChanged(AbilityState previousState, AbilityState newState)
        {
            ChangeState(System.Array.IndexOf(_activeStates, newState) >= 0);
        }
    }
}
