/*
 * Drives a charged glide for a mech actor. On activation, the local owner gets a one-off launch
 * impulse if starting from the ground, then a per-physics-step boost for a number of steps derived
 * from the ability duration. A weaker steering force is applied on every physics step while the
 * mech is airborne. After the mech lands from a glide, an extra landing cooldown blocks restarting
 * and is included in the UI time. Forces are applied only on the locally controlled copy, while
 * equipment animation and the looping audio follow the airborne state on every client.
 */
using System;
using Game;
using Game.Actor;
using Game.Common;
using UnityEngine;
using Game.Equipment;
using Scripts.Utils;

namespace Game.Abilities
{
    public class GlideAbility : NetworkAbilityWithCharges, IFixedUpdatable
    {
        [Serializable]
        private struct ForceInfo
        {
            public float ForwardForce;
            public float UpwardForce;
            public ForceMode ForceMode;

            /// <summary>
            /// Scales both magnitudes and keeps the force mode; since the struct is passed by
            /// value, the caller's copy is untouched. Multiplying by the fixed step spreads a
            /// per-second amount over physics steps, e.g. an upward force of 100 times a 0.02 step
            /// gives 2 per step.
            /// </summary>
            public static ForceInfo operator*(ForceInfo force, float multiplier)
            {
                force.ForwardForce *= multiplier;
                force.UpwardForce *= multiplier;

                return force;
            }
        }

        [SerializeField] private ForceInfo _activeForce;
        [SerializeField] private ForceInfo _offGroundForce;
        [SerializeField] private ForceInfo _passiveForce;
        [SerializeField] private float _cooldownAfterLanding;
        [SerializeField] private AudioSource _glideAudioSource;
        [SerializeField] protected int[] _glideActiveEquipmentSlotIndex;
        [SerializeField] protected int[] _glidePassiveEquipmentSlotIndex;

        private IMotion _motion;
        private MechDynamics _mechDynamics;
        private AnimatedEquipment[] _glideActiveAnimatedEquipment;
        private AnimatedEquipment[] _glidePassiveAnimatedEquipment;
        /// <summary>
        /// Physics steps that one activation boosts for, set in Awake.
        /// </summary>
        private int _maxForceApplications;
        /// <summary>
        /// Remaining boost steps; each activation adds a full set, so restarting mid-boost extends
        /// it.
        /// </summary>
        private int _impulsesLeft;
        /// <summary>
        /// Set when a local glide starts and cleared only on landing, so the launch impulse fires
        /// once per flight and the landing cooldown follows only a glide.
        /// </summary>
        private bool _wasActivated;
        private float _nextActionAfterLandingTime;
        private bool _prevActiveAnimationEnabled;
        private bool _prevGrounded;

        IFixedUpdatable IFixedUpdatable.next { get; set; }
        IFixedUpdatable IFixedUpdatable.prev { get; set; }

        /// <summary>
        /// Reports the longer of the remaining landing cooldown and the base time; once the landing
        /// moment has passed, its difference is negative and the base value wins.
        /// </summary>
        public override float actionTimeUI
        {
            get
            {
                var timeLastingAfterLanding = _nextActionAfterLandingTime - Time.realtimeSinceStartup;
                return Mathf.Max(timeLastingAfterLanding, base.actionTimeUI);
            }
        }

        /// <summary>
        /// Caches motion and dynamics, hooks the glide equipment, then matches sound and animation
        /// to the current physics state, so an actor that starts in the air shows the right effects
        /// at once.
        /// </summary>
        public override void OnActorStart()
        {
            base.OnActorStart();

            _motion = Iface.FindIface<IMotion>(actor);
            _mechDynamics = Iface.FindIface<MechDynamics>(actor);

            AttachToGlideEquipment();

            if (_mechDynamics != null)
            {
                var wasActive = !_mechDynamics.isGrounded && _mechDynamics.rigidbody.velocity.y > 0;
                UpdateSoundState(!_mechDynamics.isGrounded);
                UpdateActiveAnimState(wasActive);
                UpdatePassiveAnimState(!_mechDynamics.isGrounded);
                _prevGrounded = _mechDynamics.isGrounded;
            }
        }

        public override void OnActorDeactivate()
        {
            base.OnActorDeactivate();

            DeattachFromGlideEquipment();

            _motion = null;
            _mechDynamics = null;
        }

        /// <summary>
        /// Runs from the fixed update queue while a boost is pending, applying one step of the
        /// active force along the current move direction.
        /// </summary>
        public void DoFixedUpdate()
        {
            if (_motion != null)
                AddForce(_activeForce * Time.fixedDeltaTime, _motion.moveDirection);

            _impulsesLeft--;

            // Leaves the queue after the last step; resetting to zero stops the counter from going
            // negative before the next activation adds a set.
            if (_impulsesLeft <= 0)
            {
                _impulsesLeft = 0;
                UpdateQueue.RemoveFromFixedUpdateQueue(this);
            }
        }

        /// <summary>
        /// Subscribes first, then feeds each configured slot through the handler once so
        /// already-mounted equipment is picked up; indexes past the slot count are skipped.
        /// </summary>
        private void AttachToGlideEquipment()
        {
            var slots = Iface.FindIface<IEquipmentSlotCollection>(actor);
            slots.EquipmentChangedEvent += OnGlideEquipmentChangedEvent;
            
            for (int i = 0; i < _glideActiveEquipmentSlotIndex.Length; i++)
            {
                if (_glideActiveEquipmentSlotIndex[i] < slots.count)
                    OnGlideEquipmentChangedEvent(null, slots[_glideActiveEquipmentSlotIndex[i]]);
            }

            for (int i = 0; i < _glidePassiveEquipmentSlotIndex.Length; i++)
            {
                if (_glidePassiveEquipmentSlotIndex[i] < slots.count)
                    OnGlideEquipmentChangedEvent(null, slots[_glidePassiveEquipmentSlotIndex[i]]);
            }
        }

        private void DeattachFromGlideEquipment()
        {
            var slots = Iface.FindIface<IEquipmentSlotCollection>(actor);
            slots.EquipmentChangedEvent -= OnGlideEquipmentChangedEvent;

            for (int i = 0; i < _glideActiveAnimatedEquipment.Length; i++)
                _glideActiveAnimatedEquipment[i] = null;

            for (int i = 0; i < _glidePassiveAnimatedEquipment.Length; i++)
                _glidePassiveAnimatedEquipment[i] = null;
        }

        /// <summary>
        /// Matches the slot against both index lists and stores the animation component at the same
        /// position. Only non-null equipment replaces the stored entry, and the first match in each
        /// list ends that search.
        /// </summary>
        private void OnGlideEquipmentChangedEvent(CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            for (int i = 0; i < _glideActiveEquipmentSlotIndex.Length; ++i)
            {
                if (slot.slotIndex == _glideActiveEquipmentSlotIndex[i])
                {
                    var equipment = slot.equipment;
                    if (equipment != null)
                        _glideActiveAnimatedEquipment[i] = Iface.FindIface<AnimatedEquipment>(equipment);

                    break;
                }
            }

            for (int i = 0; i < _glidePassiveEquipmentSlotIndex.Length; ++i)
            {
                if (slot.slotIndex == _glidePassiveEquipmentSlotIndex[i])
                {
                    var equipment = slot.equipment;
                    if (equipment != null)
                        _glidePassiveAnimatedEquipment[i] = Iface.FindIface<AnimatedEquipment>(equipment);

                    break;
                }
            }
        }

        protected override void OnBeforeStartAbility(ref bool isStartDenied)
        {
            isStartDenied = isStartDenied || Time.realtimeSinceStartup < _nextActionAfterLandingTime;

            base.OnBeforeStartAbility(ref isStartDenied);
        }

        /// <summary>
        /// On the local copy, a start from the ground outside an ongoing glide gets the launch
        /// impulse, then a full set of boost steps is queued. The active animation is switched on
        /// for every client before the base updates equipment, UI and sound.
        /// </summary>
        protected override void UpdateState()
        {
            if (active)
            {
                if (_actorNetwork.IsLocalControlled())
                {
                    if (_mechDynamics.isGrounded && !_wasActivated)
                        AddForce(_offGroundForce, _motion.moveDirection);

                    _wasActivated = true;
                    _impulsesLeft += _maxForceApplications;
                    UpdateQueue.AddToFixedUpdateQueue(this);
                }

                UpdateActiveAnimState(true);
            }

            base.UpdateState();
        }

        /// <summary>
        /// The step count is the duration over the fixed step, truncated, e.g. 1.5 s at 0.02 gives
        /// 75. The arrays must exist before base Awake and before any equipment event.
        /// </summary>
        protected override void Awake()
        {
            _maxForceApplications = (int)(_duration / Time.fixedDeltaTime);
            _glideActiveAnimatedEquipment = new AnimatedEquipment[_glideActiveEquipmentSlotIndex.Length];
            _glidePassiveAnimatedEquipment = new AnimatedEquipment[_glidePassiveEquipmentSlotIndex.Length];

            base.Awake();
        }

        protected override void LateUpdate()
        {
            if (_mechDynamics != null)
            {
                if (_motion != null)
                {
                    // Once the glide has ended and the mech is grounded and no longer rising, the
                    // landing cooldown starts and the UI is refreshed; ground contact while still
                    // moving upward does not count.
                    if (_actorNetwork.IsLocalControlled() && !active && _wasActivated && _mechDynamics.isGrounded)
                    {
                        if (_mechDynamics.rigidbody.velocity.y < float.Epsilon)
                        {
                            _wasActivated = false;
                            _nextActionAfterLandingTime = Time.realtimeSinceStartup + _cooldownAfterLanding;
                            UpdateUI();
                        }
                    }

                    _motion.InAir = !_mechDynamics.isGrounded;
                }

                if (_prevGrounded != _mechDynamics.isGrounded)
                {
                    UpdateSoundState(!_mechDynamics.isGrounded);
                    UpdatePassiveAnimState(!_mechDynamics.isGrounded);
                }

                UpdateActiveAnimState(_mechDynamics.rigidbody.velocity.y > 0 && !_mechDynamics.isGrounded);
                _prevGrounded = _mechDynamics.isGrounded;
            }

            base.LateUpdate();
        }

        /// <summary>
        /// Passive steering while airborne: the move direction is flattened, its horizontal part is
        /// scaled by the speed factor, and a per-step share of the passive force is applied.
        /// </summary>
        private void FixedUpdate()
        {
            if (_actorNetwork.IsLocalControlled() && _mechDynamics != null && _motion != null && !_mechDynamics.isGrounded)
            {
                var force = _motion.moveDirection;
                force.x *= _motion.speedFactor;
                force.z *= _motion.speedFactor;
                force.y = 0;

                AddForce(_passiveForce * Time.fixedDeltaTime, force);
            }
        }

        /// <summary>
        /// Horizontal components are multiplied by the forward force, and the upward force is added
        /// to y, e.g. direction (0.5, 0, 1) with forward 10 and upward 4 gives (5, 4, 10).
        /// </summary>
        private void AddForce(ForceInfo forceInfo, Vector3 force)
        {
            force.x *= forceInfo.ForwardForce;
            force.z *= forceInfo.ForwardForce;
            force.y += forceInfo.UpwardForce;

            _mechDynamics.rigidbody.AddForce(force, forceInfo.ForceMode);
        }

        private void UpdateSoundState(bool activate)
        {
            if (_glideAudioSource == null)
                return;

            if (activate)
            {
                if (!_glideAudioSource.isPlaying)
                    _glideAudioSource.Play();
            }
            else if (_glideAudioSource.isPlaying)
                _glideAudioSource.Stop();
        }

        private void UpdateActiveAnimState(bool activate)
        {
            if (_prevActiveAnimationEnabled == activate)
                return;

            for (int i = 0; i < _glideActiveAnimatedEquipment.Length; ++i)
            {
                if (_glideActiveAnimatedEquipment[i] != null)
                    _glideActiveAnimatedEquipment[i].SetActive(activate, GetNetworkLagDelta());
            }

            _prevActiveAnimationEnabled = activate;
        }

        private void UpdatePassiveAnimState(bool activate)
        {
            for (int i = 0; i < _glidePassiveAnimatedEquipment.Length; ++i)
            {
                if (_glidePassiveAnimatedEquipment[i] != null)
                    _glidePassiveAnimatedEquipment[i].SetActive(activate, GetNetworkLagDelta());
            }
        }
    }
}
