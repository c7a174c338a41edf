/*
 * Shakes the camera around the actor when the ability activates, unless network lag has already
 * used up the shake's duration. Deactivation does nothing.
 */
using UnityEngine;
using Game.Camera;

namespace Game.Abilities.Components
{
    public class ShakeWaveComponent : Game.Abilities.Components.AbilityComponent
    {
        [SerializeField]
        private float _magnitude;

        [SerializeField]
        private float _duration;

        public override void Activate()
        {
            // E.g. a 0.5 s duration and 0.2 s lag leave 0.3 s; a lag of 0.5 s or more gives no
            // shake.
            float remainingDuration = _duration - _ability.GetLastNetworkLagDelta();
            if (remainingDuration > 0)
                CameraShake.ShakeIfExist(_magnitude, _duration, _ability.actor.position);
        }

        public override void Deactivate()
        {

        }
    }
}
