/*
 * Base for components that follow an ability for its whole life, not just one state.
 * ContinuousWatchersController calls Init once with the ability.
 */
using UnityEngine;
using Game.Abilities;

namespace GameUI.Gameplay.Abilities.ContinuousWatchers
{
    public abstract class AbilityContinouosWatcher : MonoBehaviour
    {
        public abstract void Init(NetworkAbilityCustomizable ability);
    }
}
