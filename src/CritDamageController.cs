/*
 * Turns falling hit points into staged critical events for an actor. CritDamageController scales
 * each CritEventsConfig health fraction by the damage controller's max HP and listens for HP
 * changes. When HP drops below the current stage's threshold, it rolls that stage's probability
 * and may pick a random registered ICritEvent whose type matches the stage mask; the stage then
 * advances either way. Events register through AddCritEvent and keep a fixed array index, and
 * running one sends a buffered Photon RPC with that index so other peers run the same event. When
 * an actor network exists, only locally controlled roles roll crits.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.ActorNetwork;
using Game.Common;
using Game.Damage;
using Game.ParticleEffects;
using Game.Utils;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

[Serializable]
public class CritEventsConfig {
    /// <summary>
    /// Fraction of max HP in the inspector; OnActorStart multiplies it in place by maxHP, so
    /// afterwards it holds an absolute HP threshold (0.5 with maxHP 1000 becomes 500).
    /// </summary>
    [Range(0f, 1f)]
    public float health;

    /// <summary>
    /// Chance of a crit once the threshold is crossed, compared against UnityEngine.Random.value in
    /// TryCrit.
    /// </summary>
    [Range(0f, 1f)]
    public float probability;

    /// <summary>
    /// Bit mask of CritType values; an event is eligible in this stage when its type ANDed with
    /// this mask is non-zero.
    /// </summary>
    [BitMask(typeof(CritType))]
    public int types;
}

////////////////////////////////////////////////////////////////////////////////
// abstract
public abstract class AbstractCritWithEffect {

    protected AbstractCritWithEffect() {}

    /// <summary>
    /// Spawns the visuals for one effect: a one-shot particle emission and, optionally, a
    /// continuous effect attached to the effect's parent transform. A null effect does nothing.
    /// </summary>
    protected void applyEffect(DamageEffect effect, Vector3 centerPoint) {
        if (null != effect) {
            var partializedConfig = effect.damageEffectConfig;

            if (partializedConfig != null) {
                // Require is called before every Emit on the config.
                partializedConfig.Require();

                var pos = effect.parentTransform.position;
                // Direction points from the actor's center outward to the effect's anchor, so the
                // particles spray away from the body.
                var dir = pos - centerPoint;

                dir.Normalize();

                partializedConfig.Emit(ref pos, ref dir);
            }

            if (effect.continuousEffectPrefab != null) {
                var go = GameObject.Instantiate(effect.continuousEffectPrefab);
                var t = go.transform;

                var pos = t.localPosition;
                var rot = t.localRotation;

                // Setting transform.parent keeps the world pose, so the prefab's own local
                // position and rotation are read first and reassigned, making them offsets from
                // the parent.
                t.parent = effect.parentTransform;
                t.localPosition = pos;
                t.localRotation = rot;
            }
        }
    }
}

////////////////////////////////////////////////////////////////////////////////

public class CritDamageController : BehaviourActorComponent {
    /// <summary>
    /// Stages in the order they are consumed; _nextCritStageIndex walks through this array.
    /// </summary>
    public CritEventsConfig[] critEventsConfig;

    /// <summary>
    /// HP threshold of the loaded stage. float.MinValue means crits are switched off, and 0 means
    /// the stages are used up. In both cases no living HP passes the check in OnDamage.
    /// </summary>
    float _critHP;
    float _critProbability;

    int _critTypesMask;
    /// <summary>
    /// Index of the next stage to load, not of the current one.
    /// </summary>
    int _nextCritStageIndex;

    /// <summary>
    /// Registered events indexed by registration order. A slot becomes null once its event removes
    /// itself, and the indices never shift, so an index names the same event in RPCs between peers.
    /// </summary>
    ICritEvent[] _critEvents;

    IDamageController _damageController;

    IActorNetwork _actorNetwork;

    public event Action<IDamageController, int, int> CritEventExecutedEvent;

    /// <summary>
    /// Number of not-yet-removed events per CritType value; Crit uses it to count eligible events
    /// without scanning the array.
    /// </summary>
    Dictionary<int, int> countByType = new Dictionary<int, int>();
    /// <summary>
    /// Number of slots ever filled; it never decreases, because removal only nulls a slot.
    /// </summary>
    public int critEventCount { get; private set; }
    // counter: how many critEvents isnt executed
    public int unexecutedCritEventCount { get; private set; }

    public CritDamageController() {}

    /// <summary>
    /// Binds the actor found on this GameObject, but only if it is not already destructed.
    /// </summary>
    protected virtual void OnEnable() {
        if (actor == null) {
            IActor thisActor = Game.Common.Iface.FindIface<IActor>(gameObject);
            if (thisActor != null) {
                if (thisActor.actorState != ActorState.Destructed)
                    actor = thisActor;
            }
        }
    }

    /// <summary>
    /// Runs once the actor starts: it converts stage fractions to HP, hooks damage, and then
    /// applies the current network role right away, passing Uninitialized as the old role.
    /// </summary>
    public override void OnActorStart() {

        _damageController = Game.Common.Iface.FindIface<IDamageController>(actor);
        if (_damageController != null) {

            var maxHP = _damageController.maxHP;

            for (int i = 0, c = critEventsConfig.Length; i < c; i++) {
                critEventsConfig[i].health *= maxHP;
            }

            _damageController.HPChangedEvent += OnDamage;
        }

        _actorNetwork = Game.Common.Iface.FindIface<IActorNetwork>(actor);
        if (_actorNetwork != null) {
            _actorNetwork.NetRoleChangedEvent += OnNetRoleChanged;
            // The role may already be set before the subscription, so the handler is called once
            // by hand to activate or deactivate crits to match it.
            OnNetRoleChanged(_actorNetwork.netRole, NetRole.Uninitialized, _actorNetwork);
        }
    }

    /// <summary>
    /// Restarts from the first stage on each activation. When crits are inactive, the stage is
    /// loaded later by the isCritEventsActive setter.
    /// </summary>
    public override void OnActorActivate() {
        _nextCritStageIndex = 0;
        if (isCritEventsActive) {
            NextCritStage();
        }
    }

    /// <summary>
    /// Unhooks both event sources and drops listeners and events before the base removal runs.
    /// </summary>
    protected override void RemoveComponent() {
        if (_actorNetwork != null) {
            _actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
            _actorNetwork = null;
        }

        CritEventExecutedEvent = null;
        _critEvents = null;
        if (_damageController != null) {
            _damageController.HPChangedEvent -= OnDamage;
            _damageController = null;
        }

        base.RemoveComponent();
    }

    void OnDamage(IDamageController damageController, DamageInfo damageInfo){
        var hp = damageController.hp;
        // Needs the actor still alive and HP below the current threshold; the sentinel values
        // MinValue and 0 fail this for every positive HP.
        if (0f < hp && hp < _critHP) {
            TryCrit(damageInfo);
        }
    }

    /// <summary>
    /// Active means _critHP is not float.MinValue. The field starts at 0, so a new component counts
    /// as active until a role change switches it off.
    /// </summary>
    public bool isCritEventsActive {
        get {
            return _critHP != float.MinValue;
        }

        // Turning crits on loads the next stage only when they were off. Turning them off steps
        // the index back one, so turning them on again reloads the same stage. For example, with
        // stage 0 loaded the index is 1; switching off sets it to 0, and switching on reloads
        // stage 0.
        set {
            if (value) {
                if (_critHP == float.MinValue) {
                    NextCritStage();
                }
            } else {
                if (_critHP != float.MinValue) {
                    _critHP = float.MinValue;
                    if (0 < _nextCritStageIndex) {
                        _nextCritStageIndex -= 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keys are the integer value of the CritType, matching the masks in CritEventsConfig.types.
    /// </summary>
    void incTypeCount(CritType type){
        int ntype = Convert.ToInt32(type);

        if (countByType.ContainsKey(ntype)) {
            countByType[ntype]++;
        } else {
            countByType[ntype] = 1;
        }
    }

    /// <summary>
    /// Appends the event, growing the array in steps of 4 when it is full. The returned slot index
    /// is critEventCount before the increment, and it stays fixed for the event's lifetime.
    /// </summary>
    public void AddCritEvent(ICritEvent critEvent){

        if (_critEvents == null) {
            _critEvents = new ICritEvent[4];
        } else if (critEventCount >= _critEvents.Length) {
            Array.Resize(ref _critEvents, critEventCount + 4);
        }

        unexecutedCritEventCount++;
        _critEvents[critEventCount++] = critEvent;
        incTypeCount(critEvent.type);
    }

    /// <summary>
    /// Marks the event executed by nulling its slot and lowering the counts; the slot is never
    /// reused. An event that is not found changes nothing.
    /// </summary>
    public void RemoveCritEvent(ICritEvent critEvent){

        for (int i=0;i<critEventCount;i++) {
            if (_critEvents[i] == critEvent) {

                unexecutedCritEventCount--;
                _critEvents[i] = null;

                var ntype = Convert.ToInt32(critEvent.type);
                countByType[ntype]--;

                break;
            }
        }
    }

    public ICritEvent[] critEvents {
        get { return _critEvents; }
    }

    /// <summary>
    /// A null slot means the event already ran to completion and removed itself.
    /// </summary>
    public bool IsCritEventExecuted(int index){
        return _critEvents[index] == null;
    }

    /// <summary>
    /// Each stage gets exactly one roll: after it, NextCritStage loads the next threshold whether
    /// or not the crit fired. For example, with thresholds 500 and 250, a hit to 480 rolls stage 0,
    /// and later hits change nothing until HP drops below 250.
    /// </summary>
    void TryCrit(DamageInfo damageInfo) {
        if (UnityEngine.Random.value <= _critProbability) {
            Crit(damageInfo);
        }

        NextCritStage();
    }

    /// <summary>
    /// Picks one eligible event uniformly. It counts the events whose type matches the mask, draws
    /// needEvent in [0, amount), then walks the array and counts down only over non-null matching
    /// slots. For example, with 3 matching events and needEvent 2, the third matching slot runs.
    /// </summary>
    void Crit(DamageInfo damageInfo) {

        if (unexecutedCritEventCount > 0) {

            // calculate amount of crits by types mask

            var amount = 0;

            // countByType already excludes removed events, so amount equals the number of non-null
            // slots that match the mask.
            foreach (int key in countByType.Keys) {
                if ((key & _critTypesMask) > 0) {
                    amount += countByType[key];
                }
            }

            if (amount<=0)
                return;
            
            var needEvent = UnityEngine.Random.Range(0, amount);

            for (int i = 0; i < critEventCount; i++) {

                var critEvent = _critEvents[i];
                if (critEvent != null && (Convert.ToInt32(critEvent.type) & _critTypesMask) > 0) {

                    if (needEvent == 0) {
                        
                        // Stays -1 unless the damage causer resolves to a weapon whose actor has a
                        // Photon view; its owner actor number is then recorded.
                        var attackerActorNr = -1;
                        
                        if (damageInfo != null) {
                            var weapon = Game.Common.Iface.FindIface
                                <Game.Weapon.IWeapon>(damageInfo.causer);
                            if (weapon != null) {
                                var actor = weapon.actor;
                                if (actor != null) {
                                    var actorNetwork = Game.Common.Iface.FindIface
                                        <Game.ActorNetwork.IActorNetwork>(actor);
                                    if (actorNetwork != null) {
                                        var photonView = actorNetwork.photonView;
                                        if (photonView != null) {
                                            attackerActorNr = photonView.OwnerActorNr;
                                        }
                                    }
                                }
                            }
                        }
                        
                        ExecuteCritEvent(i, critEvent, attackerActorNr);

                        break;
                    }

                    needEvent--;
                }
            }
        }
    }

    /// <summary>
    /// Loads the stage at _nextCritStageIndex and advances it. Past the last stage it sets the
    /// threshold to 0, which stops further crits until OnActorActivate resets the index.
    /// </summary>
    void NextCritStage() {
        if (_nextCritStageIndex < critEventsConfig.Length) {
            var critEventConfig = critEventsConfig[_nextCritStageIndex++];

            _critHP = critEventConfig.health;
            _critProbability = critEventConfig.probability;
            _critTypesMask = critEventConfig.types;
        } else {
            _critHP = 0f;
        }
    }

    /// <summary>
    /// Crits are rolled only in locally controlled roles; other roles switch them off and receive
    /// executions through RemoteExecuteCritEvent instead.
    /// </summary>
    protected virtual void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork) {
        if (Game.ActorNetwork.ActorNetwork.IsLocalControlledNetRole(newRole)) {
            isCritEventsActive = true;

            if (newRole == NetRole.LocalControlledOnline) {
                SyncExecutedCritEvents();
            }
        } else {
            isCritEventsActive = false;
        }
    }

    /// <summary>
    /// Replays already executed events to the other peers as buffered RPCs, with -1 for the
    /// attacker and the slot, so they catch up with this state. unexec starts at the number of
    /// executed slots, and the loop stops after sending that many.
    /// </summary>
    void SyncExecutedCritEvents(){
        var len = critEventCount;
        
        var unexec = len-unexecutedCritEventCount;
        
        if (unexec > 0) {
            for(int i=0;i<len;i++){
                
                if (IsCritEventExecuted(i)) {
                    
                    _actorNetwork.photonView.RPC("RemoteExecuteCritEvent", PhotonTargets.OthersBuffered, i, -1, -1);
                    
                    if ((--unexec <= 0))
                        break;
                }
                
            }
        }
    }
    
    /// <summary>
    /// Entry point by index, used by the RPC. Out-of-range indices and already executed (null)
    /// slots are ignored, so repeated RPCs for a finished event do nothing.
    /// </summary>
    public void ExecuteCritEvent(int index, int attackerActorNr){
        if (_critEvents == null || index < 0 || index >= critEventCount || index >= _critEvents.Length) {
            return;
        }

        var critEvent = _critEvents[index];
        if (critEvent != null) {
            ExecuteCritEvent(index, critEvent, attackerActorNr);
        }
    }
    
    /// <summary>
    /// Runs only while the actor is alive. It sends the RPC and raises CritEventExecutedEvent
    /// before DoCrit, because DoCrit may null the slot. The slot index is -1 for anything other
    /// than a WeaponSlotCritEvent.
    /// </summary>
    void ExecuteCritEvent(int index, ICritEvent deleg, int attackerActorNr){
        if (_damageController != null && 0<_damageController.hp) {
            var weaponSlot = deleg as WeaponSlotCritEvent;
            var slotIndex = weaponSlot != null ? weaponSlot.slotIndex : -1;
            
            // The broadcast is sent only when this instance's role is LocalControlledOnline, and
            // it is buffered so that peers joining later receive it too.
            if (_actorNetwork != null && _actorNetwork.netRole == NetRole.LocalControlledOnline) {
                _actorNetwork.photonView.RPC("RemoteExecuteCritEvent", PhotonTargets.OthersBuffered, index, 
                    attackerActorNr, slotIndex);
            }
            
            if (CritEventExecutedEvent != null)
                CritEventExecutedEvent(_damageController, index, attackerActorNr);

            deleg.DoCrit(this);
        }
    }

    [RPC]
    protected virtual void RemoteExecuteCritEvent(int index, int attackerActorNr, int slotIndex) {
        ExecuteCritEvent(index, attackerActorNr);
    }
}

////////////////////////////////////////////////////////////////////////////////
// Mech Motion Crit Event
[Serializable]
public class DamageEffect {
    /// <summary>
    /// Anchor for both the emitted particles and the attached continuous effect; applyEffect reads
    /// its position without a null check.
    /// </summary>
    public Transform parentTransform;
    public ParticleHitEffectConfig damageEffectConfig;
    public GameObject continuousEffectPrefab;
}

[Serializable]
public class MechMotionCritEvent : AbstractCritWithEffect, ICritEvent {
    /// <summary>
    /// Hashed once per type, so the animator parameter is not looked up by string on each crit.
    /// </summary>
    static int _limpParamId = Animator.StringToHash("limpType");

    /// <summary>
    /// Registers this event and resets its phase to the first of three.
    /// </summary>
    public void Init(CritDamageController damageController) {
        damageController.AddCritEvent(this);
        _nextPhase = 0;
    }

    /// <summary>
    /// Each call plays the next of three limp phases. The event stays registered for the first two
    /// and removes itself on the third, so phases 0, 1 and 2 set the animator's limpType to 1, 2
    /// and 3.
    /// </summary>
    public void DoCrit(CritDamageController damageController) {

        var currentPhase = _nextPhase; _nextPhase++;

        if (_nextPhase >= 3) {
            damageController.RemoveCritEvent(this);
        }

        var actor = damageController.actor;

        var animationController = Game.Common.Iface
            .FindIface<Game.AnimActor.AnimationController>(actor);
        if (animationController != null) {
            animationController.animator.SetInteger(_limpParamId, currentPhase+1);
        }

        if (damageEffects != null) {
            var aimTarget = actor as Game.Weapon.IAimTarget;
            var centerPoint = aimTarget != null ? aimTarget.aimPoint : actor.position;

            // damageEffects may be shorter than three; phases beyond its length get the animation
            // only.
            if (currentPhase < damageEffects.Length) {
                applyEffect(damageEffects[currentPhase], centerPoint);
            }
        }
    }

    public DamageEffect[] damageEffects;

    public CritType type {
        get { return CritType.MOTION; }
    }

    /// <summary>
    /// Reports the phase the next DoCrit will use, not the one last played.
    /// </summary>
    public int currentStage {
        get { return _nextPhase; }
    }

    private int _nextPhase;
}

////////////////////////////////////////////////////////////////////////////////
//  Mech Crit Damage Controller
public class MechCritDamageController : CritDamageController {

    public WeaponSlotCritEvent[] weaponSlotCritEvents;
    public MechMotionCritEvent motionCritEvent;
    public JumpingCritEvent jumpingCritEvent;
    public TowerCritEvent towerCritEvent;
    public DetectDistanceCritEvent detectDistanceCritEvent;

    /// <summary>
    /// Calls the base first, so the damage hook and HP thresholds exist before any event registers.
    /// The registration order then fixes each event's index, which the RPCs carry between peers.
    /// </summary>
    public override void OnActorStart() {
        base.OnActorStart();

        for (int i = 0, c = weaponSlotCritEvents.Length; i < c; i++) {
            weaponSlotCritEvents[i].Init(this);
        }

        motionCritEvent.Init(this);

        // The jumping event registers only when a JumpAbility component is present and enabled.
        var jumpAbility = gameObject.GetComponent<Game.Abilities.JumpAbility>();
        if(jumpAbility != null && jumpAbility.enabled)
            jumpingCritEvent.Init(this);
    }
}

////////////////////////////////////////////////////////////////////////////////
// Crit Jumping CritEvent
[Serializable]
public class JumpingCritEvent : AbstractCritWithEffect, ICritEvent {

    public DamageEffect[] effects;

    public DamagedJumpEffect[] damagedJumpEffects;

    public CritType type {
        get { return CritType.JUMPING; }
    }

    public int currentStage {
        get { return 0; }
    }

    public void Init(CritDamageController damageController) {
        damageController.AddCritEvent(this);
    }

    /// <summary>
    /// One-shot: it removes itself first, then interrupts the jump ability, passing OnDamagedJump
    /// as the callback, and plays every effect. Nothing but the removal happens when the actor has
    /// no IJumping.
    /// </summary>
    public void DoCrit(CritDamageController damageController) {
        damageController.RemoveCritEvent(this);
        var jump = Game.Common.Iface.FindIface<IJumping>(damageController.actor);
        if (jump != null) {
            var jumpAbility = Game.Common.Iface
                .FindIface<Game.Abilities.JumpAbility>(damageController.gameObject);
            if (jumpAbility != null)
                jumpAbility.Break(OnDamagedJump);

            if (effects != null) {
                var aimTarget = damageController.actor as Game.Weapon.IAimTarget;
                var centerPoint = aimTarget != null ? aimTarget.aimPoint : damageController.actor.position;
                foreach (var el in effects) {
                    applyEffect(el, centerPoint);
                }
            }
        }
    }

    /// <summary>
    /// Callback given to JumpAbility.Break; it plays every configured damaged-jump effect.
    /// </summary>
    void OnDamagedJump(Game.Common.IActionEventProvider provider) {

        foreach (var el in damagedJumpEffects) {
            el.Play();
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
// Crit Targeting
[Serializable]
public class DetectDistanceCritEvent : AbstractCritWithEffect, ICritEvent {
    public DamageEffect[] damageEffect;

    public void Init(CritDamageController damageController) {
        damageController.AddCritEvent(this);
    }

    /// <summary>
    /// Each call applies the next entry of detectDistances as the target controller's maximum
    /// detection distance, and the event removes itself once the last entry has been used. With 3
    /// entries, calls use indices 0, 1 and 2, and the third call removes it. The phase advances
    /// even when no target controller is found.
    /// </summary>
    public void DoCrit(CritDamageController damageController) {
        var current = _nextPhase++;
        if (_nextPhase >= detectDistances.Length) {
            damageController.RemoveCritEvent(this);
        }

        var actor = damageController.actor;
        var targetController = Game.Common.Iface.FindIface<Game.Weapon.ITargetController>(actor);
        if (targetController != null) {
            targetController.maxDetectDistance = detectDistances[current];

            if (damageEffect != null) {
                var aimTarget = actor as Game.Weapon.IAimTarget;
                var centerPoint = aimTarget != null ? aimTarget.aimPoint : actor.position;

                if (current < damageEffect.Length) {
                    applyEffect(damageEffect[current], centerPoint);
                }
            }
        }
    }

    /// <summary>
    /// One detection distance per stage; its length sets how many times this event can fire.
    /// </summary>
    public float[] detectDistances;

    public CritType type {
        get { return CritType.TARGETING; }
    }

    public int currentStage {
        get { return _nextPhase; }
    }

    private int _nextPhase;
}
