/*
 * Called once by AbilityCustomizableController.Init, it hands the ability to every watcher in its
 * array.
 */
using UnityEngine;
using Game.Abilities;

namespace GameUI.Gameplay.Abilities.ContinuousWatchers
{
    public class ContinuousWatchersController : MonoBehaviour
    {
        [SerializeField] private AbilityContinouosWatcher[] _abilityContinouosWatchers;

        public void Init(AbilityCustomizableController customizableController, NetworkAbilityCustomizable ability)
        {
            // With a null controller or ability, no watcher is initialised.
            if (customizableController == null || ability == null)
            {
                return;
            }

            InitAbilityWatchers(ability);
        }


        private void InitAbilityWatchers(NetworkAbilityCustomizable ability)
        {
            if (_abilityContinouosWatchers == null)
            {
                return;
            }

            for (var i = 0; i < _abilityContinouosWatchers.Length; i++)
            {
                // Elements are used without a null check, so every array slot must be assigned.
                _abilityContinouosWatchers[i].Init(ability);
            }
        }
    }
}
