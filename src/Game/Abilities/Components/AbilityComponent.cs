/*
 * Base for pluggable ability parts: Init stores the owning ability, subclasses implement Activate
 * and Deactivate, and they may veto a start or clean up in Stop.
 */
using UnityEngine;

namespace Game.Abilities.Components
{
    public abstract class AbilityComponent : MonoBehaviour
    {
        protected NetworkAbilityCustomizable _ability;

        public virtual void Init(NetworkAbilityCustomizable ability)
        {
            _ability = ability;
        }

        public abstract void Activate();
        public abstract void Deactivate();

        /// <summary>
        /// Overrides should OR their own refusal into the flag so that a refusal from another check
        /// is not cleared.
        /// </summary>
        public virtual void OnBeforeStartAbility(ref bool isStartDenied)
        {
        }

        public virtual void Stop()
        {
        }
    }
}
