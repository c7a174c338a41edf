/*
 * When Work runs, plays the assigned clip by name on the configured Animation.
 */
using UnityEngine;

namespace Game.Abilities.Components
{
    public class AnimationComponent : WorkComponent
    {
        [SerializeField]
        protected Animation _animation;

        [SerializeField]
        protected AnimationClip _clip;

        protected override void Work()
        {
            _animation.Play(_clip.name);
        }
    }
}
