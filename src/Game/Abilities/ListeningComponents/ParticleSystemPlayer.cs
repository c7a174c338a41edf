/*
 * Plays the particle system while its combined conditions hold and stops it with the chosen stop
 * behavior otherwise, optionally including child systems.
 */
using UnityEngine;

namespace Game.Abilities.ListeningComponents
{
    public class ParticleSystemPlayer : ConditionApplicator
    {
        [SerializeField] private ParticleSystem _particleSystem;
        [SerializeField] private bool _withChildren;
        [SerializeField] private ParticleSystemStopBehavior _stopBehavior;

        protected override void TurnOn()
        {
            // Checks the playing state so a re-enable does not restart an effect that is already
            // running.
            if (!_particleSystem.isPlaying)
            {
                _particleSystem.Play(_withChildren);
            }
        }

        protected override void TurnOff()
        {
            if (_particleSystem.isPlaying)
            {
                _particleSystem.Stop(_withChildren, _stopBehavior);
            }
        }
    }
}
