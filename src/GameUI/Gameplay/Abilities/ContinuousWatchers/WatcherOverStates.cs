/*
 * Shows its own GameObject only while the ability's current state id is listed in _stateIds.
 */
using UnityEngine;
using System.Linq;
using Game.Abilities;
using Game.Abilities.States;

namespace GameUI.Gameplay.Abilities.ContinuousWatchers
{
    public class WatcherOverStates : AbilityContinouosWatcher
    {
        [SerializeField] private string[] _stateIds;

        private NetworkAbilityCustomizable _ability;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            _ability = ability;
            // The ability must be non-null here. The caller checks this before calling.
            _ability.StateChanged += OnStateChanged;
            OnStateChanged(null, _ability.CurrentState);
        }

        private void OnDestroy()
        {
            if (_ability != null)
            {
                _ability.StateChanged -= OnStateChanged;
            }
        }

        private void OnStateChanged(AbilityState prevState, AbilityState newState)
        {
            // A null state hides the object. Ids are matched with default string equality.
            var active = newState != null && _stateIds.Contains(newState.Id);
            // Deactivating does not remove the subscription, so a later state change can switch
            // the object back on.
            gameObject.SetActive(active);
        }
    }
}
