/*
 * While active, a coroutine applies the health effect immediately and then once every _period
 * seconds of real time, passing a growing counter as the shot time. Deactivate stops the coroutine
 * that Activate started, and Stop does the same only if a coroutine was ever started.
 */
using System.Collections;
using UnityEngine;

namespace Game.Abilities.Components.Health
{
    public class PeriodicHealthAffectorComponent : AbilityComponent
    {
        [SerializeField] private TargetSelector _targetSelector;
        [SerializeField] private float _period;

        private Coroutine _coroutine;
        /// <summary>
        /// Never reset, so the count carries on across activations.
        /// </summary>
        private int _shotCount;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            _targetSelector.Init(ability.actor);
        }

        public override void Activate()
        {
            // Only the newest handle is kept, so a second Activate without a Deactivate leaves the
            // earlier loop running untracked.
            _coroutine = StartCoroutine(Action());
        }

        public override void Deactivate()
        {
            StopCoroutine(_coroutine);
        }

        private IEnumerator Action()
        {
            while (true)
            {
                _targetSelector.AffectHealth(_shotCount);
                _shotCount++;
                // Real-time wait, so Time.timeScale does not change the period.
                yield return new WaitForSecondsRealtime(_period);
            }
        }

        public override void Stop()
        {
            base.Stop();
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
        }
    }
}
