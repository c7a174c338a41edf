/*
 * Plays a configured clip on a configured audio source when the ability activates. Deactivation
 * does nothing, so the sound plays on.
 */
namespace Game.Abilities.Components
{
    using UnityEngine;

    public class SoundComponent : AbilityComponent
    {
        [SerializeField]
        private AudioSource _audioSource;

        [SerializeField]
        private AudioClip _audioClip;

        public override void Activate()
        {
            // The clip is assigned on every activation, so the source can be shared with other
            // clips.
            _audioSource.clip = _audioClip;
            _audioSource.Play();
        }

        public override void Deactivate()
        {

        }
    }
}
