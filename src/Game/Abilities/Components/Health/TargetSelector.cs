/*
 * Base for choosing who a HealthAffector hits: Init stores the actor and initializes the affector,
 * and subclasses choose targets in AffectHealth, which needs Init to have run first.
 */
using Game.Actor;
using UnityEngine;

namespace Game.Abilities.Components.Health
{
    public abstract class TargetSelector : MonoBehaviour
    {
        [SerializeField] protected HealthAffector _healthAffector;
        protected IActor _actor;

        public virtual void Init(IActor actor)
        {
            _actor = actor;
            // The affector is initialized here, so subclasses that override Init must call the
            // base version.
            _healthAffector.Init(actor);
        }

        public abstract void AffectHealth(int serverShotTime);
    }
}
