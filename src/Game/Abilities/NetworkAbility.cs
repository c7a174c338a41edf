/*
 * Base for abilities whose on/off state is toggled locally and replicated through a Photon RPC.
 * Each start bumps a version counter whose parity is the active flag, and receivers apply only
 * newer versions, so stale or repeated messages are ignored. A change of the flag drives equipment
 * animation, the ability view, mutator components and sounds in UpdateState, which subclasses
 * extend. Cooldowns come from the new state's setting scaled by a stats modifier, and receivers
 * shorten them by the measured lag.
 */
using UnityEngine;
using Game.Common;
using Game.ActorNetwork;
using Game.Damage;
using Game.Equipment;
using Game.Match;
using Game.Mutator;
using Scripts.Utils;

namespace Game.Abilities
{
    public class NetworkAbility : Ability, MechBinds.IMechBindsDependant
    {
        /// <summary>
        /// Wait after turning the ability on before the next toggle; the field below is the wait
        /// after turning it off.
        /// </summary>
        [SerializeField] protected float _activateCooldown;
        [SerializeField] protected float _deactivateCooldown;
        [SerializeField] protected int _actorEventIndex = -1;
        [SerializeField] protected int[] _equipmentSlotIndex;
        /// <summary>
        /// Animation components of the equipment in the slots above, index-aligned with them.
        /// </summary>
        protected AnimatedEquipment[] _equipment;
        [SerializeField] protected BaseMutatorComponent[] mutatorComponents;
        protected IActorNetwork _actorNetwork;
        protected bool _active;
        protected float _activeChangeTime;
        /// <summary>
        /// Toggle counter; odd means active.
        /// </summary>
        protected int _version;
        protected float _nextActionTime = float.MinValue;

        [Tooltip("Used to network lag fixing.")]
        /// <summary>
        /// Максимально возможная задержка от сервера: 6 секунд
        /// </summary>
        [SerializeField] protected float _actionMaxTime = 6f;

        /// <summary>
        /// Reused one-byte argument buffer for the RPC.
        /// </summary>
        protected byte[] _cachedArgs = new byte[1];
        public AudioClip activationSound;
        public AudioClip deactivationSound;
        private AudioSource _abilityAudioSource;

        public event System.Action<bool> ActiveStateChanged;

        protected override void Awake()
        {
            base.Awake();

            // Kept if already created, otherwise sized to match the slot index list.
            if (_equipment == null)
                _equipment = new AnimatedEquipment[_equipmentSlotIndex.Length];
        }

        protected override void OnDestroy()
        {
            _actorNetwork = null;
            _equipment = null;

            abilityView = null;

            base.OnDestroy();
        }

        public override void OnActorStart()
        {
            base.OnActorStart();

            WillStartAbilityEvent += OnBeforeStartAbility;

            _actorNetwork = Iface.FindIface<IActorNetwork>(actor);
            AttachToEquipment();

            var dc = Iface.FindIface<IDamageController>(actor);
            if (dc != null)
                dc.DestructedEvent += OnDestructedEvent;

            var mechBinds = MechBinds.GetMechBinds(actor);
            UpdateBinds(mechBinds);
        }

        public override void OnActorDeactivate()
        {
            var dc = Iface.FindIface<IDamageController>(actor);
            if (dc != null)
                dc.DestructedEvent -= OnDestructedEvent;

            if (_equipment != null)
                DeattachFromEquipment();
            
            WillStartAbilityEvent -= OnBeforeStartAbility;

            base.OnActorDeactivate();
            _abilityAudioSource = null;
        }

        /// <summary>
        /// Runs the deactivation first while the actor is still active, so its subscriptions are
        /// removed.
        /// </summary>
        protected override void RemoveComponent()
        {
            if (actor.actorState == Actor.ActorState.Active)
                OnActorDeactivate();

            base.RemoveComponent();
        }

        /// <summary>
        /// Subscribes first, then replays each configured slot through the handler; a slot index
        /// beyond the slot count clears its entry and disables this component.
        /// </summary>
        protected void AttachToEquipment()
        {
            var slots = Iface.FindIface<IEquipmentSlotCollection>(actor);
            slots.EquipmentChangedEvent += OnEquipmentChangedEvent;

            for (int i = 0; i < _equipmentSlotIndex.Length; i++)
            {
                if (_equipmentSlotIndex[i] >= slots.count)
                {
                    _equipment[i] = null;
                    enabled = false;
                    continue;
                }

                OnEquipmentChangedEvent(null, slots[_equipmentSlotIndex[i]]);
            }
        }

        protected void DeattachFromEquipment()
        {
            var slots = Iface.FindIface<IEquipmentSlotCollection>(actor);
            slots.EquipmentChangedEvent -= OnEquipmentChangedEvent;

            for (int i = 0; i < _equipmentSlotIndex.Length; i++)
                _equipment[i] = null;
        }

        protected virtual void OnEquipmentChangedEvent(CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            for (int i = 0; i < _equipmentSlotIndex.Length; i++)
            {
                if (slot.slotIndex == _equipmentSlotIndex[i])
                {
                    var equipment = slot.equipment;
                    if (equipment != null)
                        _equipment[i] = Iface.FindIface<AnimatedEquipment>(equipment);
                }
            }
        }

        protected virtual void OnBeforeStartAbility(ref bool isStartDenied)
        {
            isStartDenied = isStartDenied || Time.realtimeSinceStartup < _nextActionTime;
        }

        /// <summary>
        /// Example: version 0 becomes 1, so active; the next start gives 2, inactive. The cooldown
        /// is read after the setter, so actionTime already reflects the new state.
        /// </summary>
        protected override void StartAbility()
        {
            _version++;

            _activeChangeTime = (float)PhotonNetwork.time;
            active = _version % 2 > 0;

            _nextActionTime = Time.realtimeSinceStartup + actionTime;

            CallRPCRemoteExecuteActorEvent();
        }

        protected virtual void UpdateState()
        {
            if (_equipment != null)
            {
                for (int i = 0; i < _equipmentSlotIndex.Length; i++)
                {
                    if (_equipment[i] != null)
                        _equipment[i].SetActive(active, GetNetworkLagDelta());
                }
            }

            UpdateUI();

            for (int i = 0; i < mutatorComponents.Length; i++)
            {
                var mutatorComponent = mutatorComponents[i];
                if (mutatorComponent != null)
                    mutatorComponent.enabled = active;
            }

            // Plays the activation or deactivation clip through the mech's ability audio source,
            // only when both exist.
            var clip = active ? activationSound : deactivationSound;
            if (_abilityAudioSource != null && clip != null)
            {
                _abilityAudioSource.clip = clip;
                _abilityAudioSource.Play();
            }
        }

        protected void UpdateUI()
        {
            if (abilityView != null)
            {
                abilityView.SetState(active ? AbilityView.State.Active : AbilityView.State.Inactive, actionTimeUI);
            }
        }

        public virtual float actionTime
        {
            // E.g. an activate cooldown of 4 with a modifier of 0.5 blocks the next toggle for 2
            // seconds after turning on.
            get { return active ? _activateCooldown * CooldownModificator : _deactivateCooldown * CooldownModificator; }
        }

        public virtual float actionTimeUI
        {
            get { return actionTime; }
        }

        protected bool active
        {
            get { return _active; }
            // Assigning the same value does nothing, so the event and UpdateState run only on a
            // real change.
            set
            {
                if (_active == value)
                    return;

                _active = value;
                ActiveStateChanged.SafeInvoke(_active);
                UpdateState();
            }
        }

        private void OnDestructedEvent(IDamageController damageController, DamageInfo damageInfo)
        {
            if (_equipment != null)
            {
                for (int i = 0; i < _equipmentSlotIndex.Length; i++)
                {
                    if (_equipment[i] != null)
                        _equipment[i].SetAnimationEnabled(false);
                }
            }
        }

        /// <summary>
        /// Null binds are ignored and an already set source is kept; deactivation clears it so the
        /// next start takes it again.
        /// </summary>
        public void UpdateBinds(MechBinds binds)
        {
            if (binds == null)
                return;

            if (_abilityAudioSource == null)
                _abilityAudioSource = binds.AbilityAudioSource;
        }

        #region Network
        protected void CallRPCRemoteExecuteActorEvent()
        {
            // Sends only from a copy that is not remote-controlled, so received toggles are not
            // sent back.
            if (_actorNetwork != null && _actorNetwork.photonView != null && _actorNetwork.netRole != NetRole.RemoteControlled)
            {
                _cachedArgs[0] = active ? (byte)1 : (byte)0;
                var target = GetRemoteExecuteActorEventTarget();
                // The receiver derives the state from version parity; the send time lets it
                // measure lag.
                _actorNetwork.photonView.RPC("RemoteExecuteActorEvent", target, _actorEventIndex, _cachedArgs, _version, GetPhotonTimeMilliSeconds());
            }
        }

        [RPC]
        protected void RemoteExecuteActorEvent(int index, byte[] args, int version, int activateTimeMilliSeconds)
        {
            // Only a newer version is applied, so duplicates or an older message arriving late
            // have no effect.
            if (version > _version)
            {
                _version = version;
                // The unsigned cast reinterprets a negative millisecond count as a large positive
                // one before conversion to seconds.
                _activeChangeTime = (uint)activateTimeMilliSeconds / 1000f;
                active = _version % 2 > 0;

                // The cooldown counts from when the toggle happened, e.g. with 1.5 s of lag and a
                // 4 s cooldown, the next action is allowed 2.5 s from now.
                _nextActionTime = Time.realtimeSinceStartup - GetNetworkLagDelta() + actionTime;
            }
        }

        /// <summary>
        /// Seconds since the last toggle, clamped between zero and _actionMaxTime: 1.5 s stays 1.5,
        /// while a 15 s gap becomes 6 with the default.
        /// </summary>
        protected float GetNetworkLagDelta()
        {
            float delta = (float)PhotonNetwork.time - _activeChangeTime;
            if (delta <= 0f)
                return 0f;

            return Mathf.Min(delta, _actionMaxTime);
        }

        protected PhotonTargets GetRemoteExecuteActorEventTarget()
        {
            // Server-authoritative matches send unbuffered; otherwise the RPC is buffered and
            // replayed to players who join later.
            var isServerAuthority = Match.Match.instance != null && Match.Match.instance.SyncAbilityOnServer;

            return isServerAuthority
                ? PhotonTargets.AllViaServer
                : PhotonTargets.AllBufferedViaServer;
        }

        protected int GetPhotonTimeMilliSeconds()
        {
            // Offline play has no server clock, so local time is used.
            if (PhotonNetwork.offlineMode)
                return (int)(Time.time * 1000f);

            return PhotonNetwork.networkingPeer.ServerTimeInMilliSeconds;
        }
        #endregion

        protected float CooldownModificator
        {
            get { return MechStatsComponent.Stats.AbilityCooldown; }
        }

        protected float DurationModificator
        {
            get { return 1f; }
        }
    }
}
