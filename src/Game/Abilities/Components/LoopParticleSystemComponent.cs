/*
 * Plays every listed particle system on Activate and stops them on Deactivate. The same flag
 * decides whether child systems are included in both calls.
 */
using UnityEngine;

namespace Game.Abilities.Components
{
    public class LoopParticleSystemComponent : AbilityComponent
    {
        [SerializeField] private ParticleSystem[] _particleSystems;
        [SerializeField] private bool _withChildren;
        /// <summary>
        /// Unity's stop mode: whether stopped systems only stop emitting or are also cleared.
        /// </summary>
        [SerializeField] private ParticleSystemStopBehavior _stopBehavior;

        public override void Activate()
        {
            foreach (var particleSystem in _particleSystems)
            {
                particleSystem.Play(_withChildren);
            }
        }

        public override void Deactivate()
        {
            foreach (var particleSystem in _particleSystems)
            {
                particleSystem.Stop(_withChildren, _stopBehavior);
            }
        }
    }
}
