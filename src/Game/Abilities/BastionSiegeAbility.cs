/*
 * A networked ability that, on every state update, mirrors the ability's active flag onto the
 * owning mech. It sets the motion ability flag, swaps the rigidbody mass, shifts the aim point
 * height, shows extra objects and changes outgoing damage. OnActorStart caches the mech, its
 * IMotion and rigidbody and precomputes the activated mass. OnBeforeStartAbility refuses to start
 * when no IMotion was found, which UpdateState depends on because it dereferences that reference
 * directly. When the network reports lag, a coroutine advances the Animator in extra slices while
 * it is in one of the ability states, so the animation catches up.
 */
using Game.Actor;
using Game.Actor.Stats;
using Game.Common;
using System;
using System.Collections;
using UnityEngine;

namespace Game.Abilities
{
    public class BastionSiegeAbility : NetworkAbility
    {
        /// <summary>
        /// Multiplies the rigidbody's starting mass while active; a value of zero or less is
        /// replaced with 1 at actor start.
        /// </summary>
        [SerializeField] private float _massModifier = 1f;
        private IMotion _animMotion;
        private Rigidbody _rigidbody;
        private Mech mech;
        private float _massOrigin;
        private float _massActivated;
        /// <summary>
        /// Added to mech.aimPointHeight on an active update and subtracted on an inactive one, so
        /// the height is restored only if active and inactive updates alternate.
        /// </summary>
        [SerializeField] private float _aimHeihtModifier;

        [Tooltip("Activates only if any of equipment survive.")]
        [SerializeField] private GameObject[] _additionalGameObjects;

        /// <summary>
        /// Passed as-is to ChangeOutgoingDamage on activation and negated on deactivation, so
        /// paired updates cancel out.
        /// </summary>
        [SerializeField]
        [Tooltip("Float value")]
        private float _outgoingDamageMod;

        /// <summary>
        /// Caps each frame's extra Animator step at this many frame durations.
        /// </summary>
        protected readonly float _fixLagAnimatorMultiplier = 4f;
        /// <summary>
        /// Compared against the layer 0 state's shortNameHash; extra Animator steps are applied
        /// only while in one of these three states.
        /// </summary>
        protected readonly int _hashAbilityEnter = Animator.StringToHash("AbilityEnter");
        protected readonly int _hashAbilityIdle = Animator.StringToHash("AbilityIdle");
        protected readonly int _hashAbilityExit = Animator.StringToHash("AbilityExit");
        protected Coroutine _fixLagCoroutine;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _animMotion = null;
            _rigidbody = null;
            mech = null;
        }

        public override void OnActorStart()
        {
            base.OnActorStart();
            // The mech and rigidbody are looked up on the actor's root object, and the motion
            // interface is looked up from the mech.
            mech = actor.root.transform.GetComponent<Mech>();
            _animMotion = Iface.FindIface<IMotion>(mech);
            _rigidbody = actor.root.transform.GetComponent<Rigidbody>();
            if (_rigidbody != null)
            {
                // A non-positive modifier is treated as 1, so the activated mass equals the
                // original mass.
                if (_massModifier <= 0)
                {
                    _massModifier = 1f;
                }
                _massOrigin = _rigidbody.mass;
                // For example, a mass of 1000 with a modifier of 1.5 gives an activated mass of
                // 1500; inactive updates restore the 1000 captured here.
                _massActivated = _massOrigin * _massModifier;
            }
        }

        protected override void OnBeforeStartAbility(ref bool isStartDenied)
        {
            base.OnBeforeStartAbility(ref isStartDenied);
            // Denies the start when no IMotion was found, so UpdateState is never reached with a
            // null motion.
            isStartDenied |= _animMotion == null;
        }

        protected override void UpdateState()
        {
            base.UpdateState();
            _animMotion.ability = _active;
            // Each update with positive lag starts a new coroutine; the field holds only the most
            // recent handle.
            var lagDelta = GetNetworkLagDelta();
            if (lagDelta > 0f)
            {
                _fixLagCoroutine = StartCoroutine(LagFixCoroutine(lagDelta));
            }

            if (_rigidbody != null)
            {
                _rigidbody.mass = _active ? _massActivated : _massOrigin;
            }

            if (mech != null)
            {
                if (_active)
                {
                    mech.aimPointHeight += _aimHeihtModifier;
                }
                else
                {
                    mech.aimPointHeight -= _aimHeihtModifier;
                }
            }

            // A null entry counts as lost equipment; the extra objects are shown only while the
            // ability is active and at least one entry is non-null.
            var atLeastOneEquipmentSurvived = false;
            for (var i = 0; i < _equipment.Length; i++)
            {
                if (_equipment[i] != null)
                {
                    atLeastOneEquipmentSurvived = true;
                    break;
                }
            }
            for (var i = 0; i < _additionalGameObjects.Length; i++)
            {
                if (_additionalGameObjects[i] != null)
                {
                    _additionalGameObjects[i].SetActive(active && atLeastOneEquipmentSurvived);
                }
            }

            // The stats interface is looked up again on every update rather than cached.
            var damageActorStats = Iface.FindIface<IActorStats>(actor);
            if (damageActorStats != null)
            {
                if (active)
                {
                    damageActorStats.ChangeOutgoingDamage(_outgoingDamageMod);
                }
                else
                {
                    damageActorStats.ChangeOutgoingDamage(-_outgoingDamageMod);
                }
            }
        }

        private IEnumerator LagFixCoroutine(double delta)
        {
            // Without an Animator on this object, or with a lag below double.Epsilon, no
            // compensation happens.
            var animator = GetComponent<Animator>();
            if (animator == null || delta < double.Epsilon)
            {
                yield break;
            }

            // The first extra step happens at the end of the current frame, not immediately.
            yield return new WaitForEndOfFrame();
            var deltaLeft = (float)delta;
            while (deltaLeft > 0f)
            {
                var state = animator.GetCurrentAnimatorStateInfo(0);
                // The remaining lag is consumed in slices of at most 4 × deltaTime; for example,
                // with deltaTime 0.02 and lag 0.2 the slices are 0.08, 0.08 and 0.04 over three
                // frames.
                var frameDeltaCompensation = deltaLeft > Time.deltaTime * _fixLagAnimatorMultiplier ? Time.deltaTime * _fixLagAnimatorMultiplier : deltaLeft;
                deltaLeft -= frameDeltaCompensation;
                // The slice is subtracted even when the Animator is in another state, so lag spent
                // outside the ability states is dropped rather than carried over.
                if (_hashAbilityEnter.Equals(state.shortNameHash) || _hashAbilityIdle.Equals(state.shortNameHash) || _hashAbilityExit.Equals(state.shortNameHash))
                {
                    animator.Update(frameDeltaCompensation);
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
