/*
 * Plays one set of particle systems when the ability activates and a different set when it
 * deactivates. Deactivation does not stop the activation effects; it only starts the second set.
 */
namespace Game.Abilities.Components
{
    public class ParticleSystemComponent : AbilityComponent
    {
        [UnityEngine.SerializeField]
        private UnityEngine.ParticleSystem[] _activateParticleSystems;

        [UnityEngine.SerializeField]
        private UnityEngine.ParticleSystem[] _deactivateParticleSystems;

        public override void Activate()
        {
            // An unassigned array skips the loop, so either set may be left empty.
            if (_activateParticleSystems != null)
                for (int i = 0; i < _activateParticleSystems.Length; i++)
                    _activateParticleSystems[i].Play();
        }

        public override void Deactivate()
        {
            if (_deactivateParticleSystems != null)
                for (int i = 0; i < _deactivateParticleSystems.Length; i++)
                    _deactivateParticleSystems[i].Play();
        }
    }
}
