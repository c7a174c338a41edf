/*
 * Base for ability components that run one action, Work, either on activation or on deactivation,
 * at once or after a delay. The serialized mode chooses which of the four. Delayed runs are
 * coroutines on this component, and Stop cancels any that are still pending.
 */
namespace Game.Abilities.Components
{
    using UnityEngine;

    public abstract class WorkComponent : AbilityComponent
    {
        private enum WorkMode
        {
            /// <summary>
            /// 0 is the default, so a component left unconfigured works immediately on activation.
            /// </summary>
            InActivate = 0,
            InDeactivate,
            InActivateWithDelay,
            InDeactivateWithDelay
        }

        [SerializeField]
        private WorkMode _workMode;

        /// <summary>
        /// Seconds to wait in the delayed modes; ignored otherwise.
        /// </summary>
        [SerializeField]
        [Tooltip("Works if one of modes with delay is chosen")]
        private float _delay;

        public override void Activate()
        {
            switch (_workMode)
            {
                case WorkMode.InActivate:
                    Work();
                    break;

                case WorkMode.InActivateWithDelay:
                    // E.g. with a 0.5 s delay, Work runs 0.5 s after Activate unless Stop is
                    // called first; Deactivate does not cancel it.
                    StartCoroutine(GameUI.CoroutineRunner.ExecuteAfterSecondsCoroutine(Work, _delay));
                    break;
            }
        }

        public override void Deactivate()
        {
            switch (_workMode)
            {
                case WorkMode.InDeactivate:
                    Work();
                    break;

                case WorkMode.InDeactivateWithDelay:
                    StartCoroutine(GameUI.CoroutineRunner.ExecuteAfterSecondsCoroutine(Work, _delay));
                    break;
            }
        }

        public override void Stop()
        {
            base.Stop();
            // Stops every coroutine on this component, which cancels any pending delayed Work.
            StopAllCoroutines();
        }

        protected abstract void Work();
    }
}
