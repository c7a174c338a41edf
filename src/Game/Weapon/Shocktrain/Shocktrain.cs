/*
 * Fires a charged energy beam whose first hit then bounces along a precomputed chain of targets,
 * hitting each one after a delay. Holding fire charges the weapon: on the local side
 * SetScheduledShotCount starts or releases the charge, and Discharge turns the hold time into a
 * shot count. MakeShot uses that count as both the damage multiplier and the ammo cost. On the
 * first hit, InitTrace builds the trace through ShocktrainTraceCalculator or takes the one
 * received through the actor component. The Bounce coroutine then walks the trace, drawing one
 * mesh segment and applying damage per link, while CalculateDamageValue lowers the damage as the
 * chain advances.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Actor;
using Game.ActorNetwork;
using Game.ActorTools;
using Game.Common;
using Game.Core;
using Game.Damage;
using Scripts.Utils;
using UnityEngine;

namespace Game.Weapon.Shocktrain
{
    [AddComponentMenu("Game/Weapon/Shocktrain")]
    public class Shocktrain : EnergyArc, IChargeWeapon
    {
        [Header("Bounce settings")] 
        [Space(5)] 
        [Tooltip("Radius of bounce")] 
        [SerializeField]
        private float _radius = 1000;

        [Tooltip("Max Bounce Count")] 
        [SerializeField] 
        private int _maxBounce = 10;

        [Tooltip("If true, target cannot be hitted twice")] 
        [SerializeField] 
        private bool _targetMustBeUnique = true;

        [Tooltip("Weight of target in bounce calculator: distance / bounceWeightCoefficient ^ hitCount")]
        [SerializeField] 
        private float _bounceWeightCoefficient = 1;

        /// <summary>
        /// The value is multiplied by 0.01 and clamped to [-1, 1] before use, so a negative percent
        /// raises damage on each step instead of lowering it.
        /// </summary>
        [Tooltip("Decrease damage every bounce. [-100,100]")]
        [SerializeField] 
        private float _damageDecreasePercent = 10;

        [Tooltip("Ex. lose 10%. True: Damage like 100 - 90 - 80- 70; False: 100 - 90 - 81 - 72")]
        [SerializeField] 
        private bool _calculateFromMaxDamage = true;

        [Tooltip("Decrease damage on shields as well")]
        [SerializeField]
        private bool _loseDamageOnShields;

        [Tooltip("Should shield affect the bounce count?")]
        [SerializeField] 	
        private bool _shieldIsBounceTarget;

        [Tooltip("If bounce comes out of the mech, should it damage it's shield from inside?")]
        [SerializeField] 
        private bool _ignoreShieldsOfOwnerAfterTowerHit = true;

        [Tooltip("Delay between bounces. Can be 0")]
        [SerializeField] 
        private float _bounceDelay = 0.5f;

        [Tooltip("Ignore mech with stalker ability")]
        [SerializeField] 
        private bool _ignoreStealth;

        [Tooltip("Ignore mech if hitted shield")]
        [SerializeField] 
        private bool _ignoreOwnerAfterShield = true;

        [Header("Charge settings")] 
        [Space(5)] 
        [SerializeField] 
        private int _minCharge = 1;

        [SerializeField]
        private int _maxCharge = 1;

        [SerializeField] 
        private float _chargeRate;

        /// <summary>
        /// Holds the trace of the current shot. It is null between shots so that InitTrace builds
        /// or fetches a fresh one, and Bounce consumes it by dequeuing.
        /// </summary>
        private Queue<IHitable> _trace;
        private readonly List<MeshRenderer> _effectMeshRenderers = new List<MeshRenderer>();
        /// <summary>
        /// Instance id of the root object hit last in this shot, or 0 before the first hit. It is
        /// used to tell a new target from a second hit on the same one.
        /// </summary>
        private int _prevTarget;
        /// <summary>
        /// Number of steps by which damage has dropped within the current shot. MakeShot resets it
        /// together with _lastDamage.
        /// </summary>
        private int _bounceCountToDecreaseDamage;
        private float _lastDamage;

        private IActorNetwork _actorNetwork;
        private IActorNetwork ActorNetwork
        {
            get { return _actorNetwork ?? (_actorNetwork = actor.FindIface<IActorNetwork>()); }
        }

        private NetRole _netRole;
        private NetRole NetRole
        {
            // Once the role is known it is cached. While it is still Uninitialized, every access
            // reads it again from the actor network.
            get { return _netRole == NetRole.Uninitialized ? _netRole = ActorNetwork.SafeGetNetRole() : _netRole; }
        }

        private int _sheduledCount;
        /// <summary>
        /// A scheduled count at or above this value releases the charge in SetScheduledShotCount,
        /// and any lower value keeps charging.
        /// </summary>
        private const float StartChargeScheduledShotCountThreshold = 10000.0f;
        private const string TraceRendererName = "ShocktrainTraceRenderer_";

        private IShocktrainActorComponent _shocktrainActorComponent;

        public event System.Action<bool, IChargeWeapon> ChargeStateChangedEvent;

        /// <summary>
        /// Reused for the raycasts between bounce targets so that no new array is allocated per
        /// bounce.
        /// </summary>
        private RaycastHit[] _raycastHitsBuffer = new RaycastHit[18];

        private void InitTrace(IHitable firstHitable)
        {
            // A trace already set for this shot is kept as it is.
            if (_trace != null)
                return;

            switch (NetRole)
            {
                case NetRole.LocalControlledOnline:
                    _trace = CalculateTrace(firstHitable);
                    // The controlling online client is the only one that computes the trace. It
                    // sends the trace so that remote copies replay the same chain.
                    _shocktrainActorComponent.SendTrace(_trace);
                    break;
                case NetRole.LocalControlledOffline:
                    _trace = CalculateTrace(firstHitable);
                    break;
                default:
                    // Remote copies take the oldest trace received from the network. The result is
                    // null if none has arrived.
                    _trace = _shocktrainActorComponent.GetTrace();
                    break;
            }
        }
        
        public override void OnActorStart()
        {
            base.OnActorStart();

            ReloadingEvent += OnReloading;
            LockShootingEvent += OnShootingLock;

            // Trace events are keyed by the equipment slot index, so each weapon on the actor
            // receives only its own traces.
            _shocktrainActorComponent = new ShocktrainActorComponent(this.actor as BaseCombatActor, Equipment.slotIndex);
        }

        protected override void OnDestroy()
        {
            if (_shocktrainActorComponent != null)
                _shocktrainActorComponent.Release();

            // Reports the charge as ended so that listeners stop showing a charge for this weapon.
            ChargeStateChangedEvent.SafeInvoke(false, this);

            base.OnDestroy();
        }

        public override void OnActorActivate()
        {
            base.OnActorActivate();

            // Activation resets the ammo cost to the minimum and starts charging at once.
            ammoConsumptionPerShot = _minCharge;

            Charge();
        }

        /// <summary>
        /// float.MaxValue marks that no charge is running. Charge records a new start time only
        /// when the current time is smaller than this value.
        /// </summary>
        float _startChargeTime = float.MaxValue;

        protected override void RemoveComponent()
        {
            // The segment renderers are created without a parent, so they have to be destroyed
            // here explicitly.
            _effectMeshRenderers.ForEach(delegate(MeshRenderer mr)
            {
                if (mr != null)
                    Destroy(mr.gameObject);
            });

            ReloadingEvent -= OnReloading;
            LockShootingEvent -= OnShootingLock;

            // Clearing the cached network forces the next ActorNetwork access to look it up again.
            _actorNetwork = null;

            base.RemoveComponent();
        }

        protected override void TryShot()
        {
            // Remote copies fire only when a trace from the controlling client is queued, so each
            // remote shot has a trace for InitTrace to take.
            if (NetRole == NetRole.RemoteControlled && !_shocktrainActorComponent.HasNextTrace())
                return;
            
            base.TryShot();
        }

        /// <summary>
        /// Removes dead or destroyed entries from the front of the queue itself, so the Bounce that
        /// follows starts from the first live target. It returns that target's owner, or null when
        /// no entries are left.
        /// </summary>
        private object GetFirstAlive(Queue<IHitable> traces)
        {
            while (traces.Count > 0)
            {
                var trace = traces.Peek();
                // The cast to MonoBehaviour lets Unity's null check catch destroyed components.
                // Entries whose actor has no root are removed as well.
                if (trace as MonoBehaviour != null && trace.owner != null &&
                    trace.owner.FindIface<IActor>().root != null)
                {
                    return trace.owner;
                }
                traces.Dequeue();
            }

            return null;
        }

        protected override void PrepareShotMetrics()
        {
            if (NetRole == NetRole.RemoteControlled)
            {
                // A remote shot aims straight at the first live target of the received trace
                // rather than using its own aim. When no target is alive it fires forward.
                InitTrace(null);

                if (_trace.Count > 0)
                {
                    lastShotPosition = transform.position;

                    var firstLiveActor = GetFirstAlive(_trace);
                    if (firstLiveActor != null)
                    {
                        var targetPoint = firstLiveActor.FindIface<IAimTarget>().aimPoint;
                        lastShotDirection = (targetPoint - lastShotPosition).normalized;
                    }
                    else
                    {
                        lastShotDirection = transform.forward;
                    }

                    return;
                }
            }

            base.PrepareShotMetrics();
        }

        protected override void MakeShot()
        {
            // Example: with _maxCharge at 5, a scheduled count of 8 fires as 5. That value scales
            // both the ammo taken and, through shotCounterIncrement, the damage of every hit.
            int shots = scheduledShotCount;

            if (_maxCharge < shots)
                shots = _maxCharge;

            shotCounterIncrement = shots;
            ammoConsumptionPerShot = shots;

            // Resets the falloff state for the new shot, so it starts at full Damage and treats
            // its first hit as a new target.
            _bounceCountToDecreaseDamage = 0;
            _lastDamage = Damage;
            _prevTarget = 0;

            base.MakeShot();

            // The ammo cost returns to the minimum after firing, so only the shot just released
            // pays the charged amount.
            ammoConsumptionPerShot = _minCharge;
        }

        protected override void ProcessHit(IHitable hitable, ref RaycastHit hit)
        {
            InitTrace(hitable);

            base.ProcessHit(hitable, ref hit);

            if (hitable != null)
            {
                // A hit starts the bounce chain. A miss discards the trace so that the next shot
                // builds or takes a new one.
                StartCoroutine(Bounce());
            }
            else
            {
                _trace = null;
            }
        }

        private Queue<IHitable> CalculateTrace(IHitable hitable)
        {
            return ShocktrainTraceCalculator.CalculateTrace((actor as BaseCombatActor).gameObject.layer, CollisionLayerMask, hitable, _maxBounce, _radius,
                _targetMustBeUnique, _shieldIsBounceTarget, _ignoreShieldsOfOwnerAfterTowerHit, _ignoreOwnerAfterShield, _bounceWeightCoefficient, _ignoreStealth);
        }

        private IEnumerator Bounce()
        {
            // The first element of the trace is the hit that ProcessHit already applied, so here
            // it only supplies the starting point.
            if (_trace.Count > 0)
            {
                // Makes sure there is one renderer per possible segment and hides any renderers
                // left visible by an earlier shot.
                RecalculateAmountOfEffectMeshes(_trace.Count);

                IHitable hitableFrom = _trace.Dequeue();
                Hitable firstTargetGameObject = hitableFrom as Hitable;
                if (firstTargetGameObject == null)
                    yield break;

                Vector3 fromPosition = firstTargetGameObject.transform.position;

                int traceElementNumber = 0;
                // All bounces share one wait object. With a zero delay the whole chain runs within
                // a single frame.
                WaitForSeconds waitForSeconds = _bounceDelay > 0 ? new WaitForSeconds(_bounceDelay) : null;

                while (_trace.Count > 0)
                {
                    IHitable hitableTo = _trace.Dequeue();
                    Hitable targetGameObject = hitableTo as Hitable;
                    // Entries whose object is gone are skipped, and the start point does not move.
                    if (targetGameObject == null)
                        continue;

                    var toPosition = targetGameObject.transform.position;

                    var mask = 1 << (hitableTo.owner as BaseCombatActor).gameObject.layer;
                    // The ray tests only the target's own layer, so objects on other layers cannot
                    // block a bounce at this stage.
                    int length = GameCoreUtils.RaycastNonAlloc(fromPosition, toPosition, ref _raycastHitsBuffer, mask, true);

                    if (length > 0)
                    {
                        RenderTrace(traceElementNumber, fromPosition, toPosition);

                        // The nearest of the hits on the target's layer becomes the impact point.
                        RaycastHit nearestHit = _raycastHitsBuffer[0];
                        for (int i = 1; i < length; ++i)
                        {
                            RaycastHit currentHit = _raycastHitsBuffer[i];
                            if (currentHit.distance < nearestHit.distance)
                                nearestHit = _raycastHitsBuffer[i];
                        }

                        // Calls the base hit directly, so a bounce neither starts another Bounce
                        // nor runs InitTrace.
                        base.ProcessHit(hitableTo, ref nearestHit);

                        fromPosition = toPosition;
                    }

                    // The segment index advances even when the ray missed, which leaves that
                    // segment's renderer hidden. The next ray still starts from the last point
                    // that was actually hit.
                    traceElementNumber++;

                    if (_bounceDelay > 0)
                        yield return waitForSeconds;
                }
            }

            // Clearing the trace lets the next shot build or take a new one. The meshes stay
            // visible for the deactivation delay and are then hidden.
            _trace = null;

            yield return new WaitForSeconds(_energyMeshDeactivationDelay);

            DisableTraceMeshRenderers();
        }

        protected override void CalculateDamageValue(IHitable hitable, Vector3 hitPoint, RaycastHit hit)
        {
            if (hitable != null)
            {
                if (hit.collider == null) return;

                var shield = hitable.damageController as DamageController;

                // Only hits whose collider is on a damage layer and whose controller is a
                // DamageController deal damage.
                if (shield != null && ((1 << hit.collider.gameObject.layer) & DamageLayerMask) != 0)
                {
                    var hitEquipment = shield.GetComponent<MechEquipment>();
                    bool hitMech = hitEquipment != null;

                    int hitTargetId;
                    if (hitMech)
                    {
                        // A hit on equipment is counted against the root of the actor carrying it,
                        // and any other hit is counted against the owner's root.
                        hitTargetId = hitEquipment.actor.root.gameObject.GetInstanceID();
                    }
                    else
                    {
                        hitTargetId =
                            (shield.owner as Actor.Actor).root.gameObject.GetInstanceID();
                    }

                    bool hitShield = false;
                    // Without _loseDamageOnShields, the counter advances only when the target
                    // differs from the previous one, so two hits on the same root cost a single
                    // step. With it, every hit after the first advances the counter. hitShield is
                    // set whenever the counter advanced.
                    if (_prevTarget != hitTargetId && !_loseDamageOnShields && _prevTarget != 0)
                    {
                        _bounceCountToDecreaseDamage++;
                        hitShield = true;
                    }
                    else if (_prevTarget != 0 && _loseDamageOnShields)
                    {
                        _bounceCountToDecreaseDamage++;
                        hitShield = true;
                    }

                    _prevTarget = hitTargetId;

                    // This factor falls linearly from shotInterval at zero distance to zero at
                    // _energyMaxRange. It only feeds the accumulation of the dot controller below.
                    var relativeSqrDistance = shotInterval * (_energyMaxRange - hit.distance) * _invEnergyMaxRange;
                    float decrease = 0;

                    // Example with a 10 percent decrease: from max damage, steps 0, 1 and 2 give
                    // 100, 90 and 80. Otherwise a fixed 0.1 is taken from the previous damage at
                    // each step, giving 100, 90 and 81.
                    if (_calculateFromMaxDamage)
                    {
                        decrease = Mathf.Clamp(_bounceCountToDecreaseDamage * _damageDecreasePercent * 0.01f, -1, 1);
                    }
                    else
                    {
                        decrease = Mathf.Clamp( _damageDecreasePercent * 0.01f, -1, 1);
                    }

                    var curDamage = _calculateFromMaxDamage ? Damage : _lastDamage;

                    if (hitShield || _calculateFromMaxDamage)
                    {
                        curDamage *= (1 - decrease);
                    }

                    _lastDamage = curDamage;

                    // The charged shot count multiplies every hit in the chain, not only the
                    // first.
                    var damageValue = curDamage * shotCounterIncrement;

                    var dotController = hitable.dotController;
                    if (dotController != null)
                    {
                        var accumulatedValue = _accumulationRate * relativeSqrDistance;
                        // The damage is scaled by whatever factor the dot controller returns for
                        // the accumulated value.
                        damageValue *= dotController.AccumulateValue(accumulatedValue, ref hitPoint);
                    }

                    damageInfo.damage = damageValue;
                    damageInfo.hitable = hitable;
                    damageInfo.point = hitPoint;
                    damageInfo.distance = WeaponUtils.GetDamageDistanceSqrForClanQuest(this, hitable);

                    shield.AffectHp(damageInfo);
                }
            }
        }

        private void RenderTrace(int traceCount, Vector3 from, Vector3 to)
        {
            // Reuses the renderer at this segment index, placing it at the start, turning it
            // toward the end and stretching it to the segment length. The index must stay below
            // the count created by RecalculateAmountOfEffectMeshes.
            var mesh = _effectMeshRenderers[traceCount];
            mesh.transform.rotation = Quaternion.LookRotation(to - from);

            mesh.transform.position = from;
            UpdateEnergyMesh((to - from).magnitude, mesh.GetComponent<MeshFilter>().sharedMesh);
            mesh.enabled = true;
        }

        private void RecalculateAmountOfEffectMeshes(int traceLength)
        {
            if (traceLength > _effectMeshRenderers.Count)
            {
                for (var i = _effectMeshRenderers.Count; i < traceLength; i++)
                {
                    // Each new renderer gets its own mesh from CreateEnergyMesh, so segments of
                    // different lengths do not share geometry.
                    var rendererGameObject = new GameObject(TraceRendererName + i);
                    var meshFilter = rendererGameObject.AddComponent<MeshFilter>();
                    var mesh = CreateEnergyMesh();
                    InitEnergyMesh(mesh);
                    meshFilter.sharedMesh = mesh;

                    var meshRenderer = rendererGameObject.AddComponent<MeshRenderer>();
                    meshRenderer.sharedMaterial = _energyMeshMaterial;
                    rendererGameObject.transform.SetParent(null);

                    _effectMeshRenderers.Add(meshRenderer);
                }
            }

            DisableTraceMeshRenderers();
        }

        private void DisableTraceMeshRenderers()
        {
            for (var i = 0; i < _effectMeshRenderers.Count; i++)
            {
                _effectMeshRenderers[i].enabled = false;
            }
        }

        protected override void SetScheduledShotCount(int value)
        {
            if (ActorNetwork.IsLocalControlled())
            {
                _sheduledCount = value;

                if (isReloading)
                    return;

                // The charge is released only when shooting is not locked, or when the one lock is
                // the reload's. Otherwise OnShootingLock replays the stored count later.
                if (StartChargeScheduledShotCountThreshold <= value && (shootingLockCount == 0 || (shootingLockCount == 1 && isShootingLockedByReload)))
                    Discharge();
                else
                    Charge();
            }
            else
            {
                // Remote copies take the scheduled count as given, because charge time is measured
                // only on the controlling side.
                base.SetScheduledShotCount(value);
            }
        }

        void Charge()
        {
            if (isCharging)
            {
                return;
            }

            float time = Time.time;

            // _startChargeTime holds float.MaxValue while idle, so the first call of a charge
            // records the time and later calls keep it.
            if (time < _startChargeTime && !isCharging)
            {
                _startChargeTime = time;

                isCharging = true;
                ChargeStateChangedEvent.SafeInvoke(true, this);
            }
        }

        void Discharge()
        {
            if (!isCharging)
            {
                return;
            }

            float time = Time.time;

            float duration = time - _startChargeTime;

            _startChargeTime = float.MaxValue;
            isCharging = false;

            // Example: holding for 1.6 s at a _chargeRate of 2 gives 3.2, which is truncated to 3.
            // It is then clamped to [_minCharge, _maxCharge] and to the ammo left.
            int ammo = (int) (duration * _chargeRate);

            if (ammo < _minCharge)
            {
                ammo = _minCharge;
            }
            else if (_maxCharge < ammo)
            {
                ammo = _maxCharge;
            }

            if (this.ammo < ammo)
            {
                ammo = (int) this.ammo;
            }

            base.SetScheduledShotCount(ammo);

            if (0.0f <= duration)
                ChargeStateChangedEvent.SafeInvoke(false, this);
        }

        void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
        {
            // Finishing a reload starts a new charge, and starting a reload cancels the current
            // charge without firing.
            if (!isReloading && wasReloading)
            {
                Charge();
            }
            else if (!wasReloading && isReloading)
            {
                _startChargeTime = float.MaxValue;
                isCharging = false;

                ChargeStateChangedEvent.SafeInvoke(false, this);
            }
        }

        void OnShootingLock(bool isShootingLocked, IShootingWeapon weapon)
        {
            var actorNetwork = ActorNetwork;

            // When the last lock is released on the local side, the stored scheduled count is
            // applied again, so a fire input held during the lock takes effect.
            if (actorNetwork.IsLocalControlled() && shootingLockCount == 0)
                SetScheduledShotCount(_sheduledCount);
        }

        /// <summary>
        /// Previews the shot count that Discharge would give right now. While the weapon is not
        /// charging, the start time is float.MaxValue, so the duration is hugely negative and the
        /// result falls to _minCharge, capped by the ammo left.
        /// </summary>
        public float chargeValue
        {
            get
            {
                float time = Time.time;

                float duration = time - _startChargeTime;

                float ammo = duration * _chargeRate;

                if (ammo < _minCharge)
                {
                    ammo = _minCharge;
                }
                else if (_maxCharge < ammo)
                {
                    ammo = _maxCharge;
                }

                if (this.ammo < ammo)
                {
                    ammo = this.ammo;
                }

                return ammo;
            }
        }

        public bool isCharging { get; private set; }

        public float minCharge
        {
            get { return _minCharge; }
        }

        public float maxCharge
        {
            get { return _maxCharge; }
        }
    }
}
