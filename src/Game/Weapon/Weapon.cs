/*
 * Base component for weapons attached to an actor. When the actor starts, it derives damage and
 * collision layer masks from the actor's team and the match's friendly-fire setting, builds one
 * object cache per hit-effect prefab and looks up the actor's stats. Subclasses report impacts
 * through ProcessHit, which finds the target's IHitable, throttles effects through
 * PrepareForHitEffect and spawns a cached HitEffect chosen by hit type. Damage is the base value
 * scaled by the actor's outgoing damage modifier. ApplyBalance overwrites the base values but does
 * not recompute the masks, so a new damage type reaches them only when OnActorStart runs again.
 */
using BattleMechs.Client.Message.balance;
using Game.Actor;
using Game.Actor.Stats;
using Game.Damage;
using Game.ObjectCache;
using Game.Team;
using Game.Match;
using Game.Utils;

using UnityEngine;

using System;

using Common = Game.Common.Iface;

namespace Game.Weapon
{

public class Weapon : BehaviourActorComponent, IWeapon
{
    [SerializeField]
    private WeaponType      _weaponType;

    [SerializeField]
    private WeaponDamageType _weaponDamageType;

    [SerializeField]
    protected float         _damage                = 0f;

    /// <summary>
    /// Prefabs are indexed by the integer value of HitType, and entry 0 doubles as the fallback for
    /// hit types beyond the array.
    /// </summary>
    [SerializeField]
    private GameObject[]    _hitEffects             = null;

    [SerializeField, Range(0f, 1f)]
    private float           _healLimitFactor        = 0.1f;

    private float           _lastHitEffectTime      = 0f;

    /// <summary>
    /// Seconds inside which a nearby hit skips its effect. The default of -1 is never larger than
    /// an elapsed time, so nothing is skipped.
    /// </summary>
    [SerializeField]
    private float           _maxHitEffectSkipTime   = -1f;

    /// <summary>
    /// Kept squared so no square root is needed: a hit inside the time window and closer than this
    /// squared distance to the last shown effect gets no effect.
    /// </summary>
    [SerializeField]
    private float           _hitEffectSkipDistanceSquared   = 0f;

    private CachedObject.Cache[]      _hitEffectsCache        = null;
    private Vector3                     _lastHitEffectLocation  = Vector3.zero;

    private IActorStats                 _stats                  = null;

    /// <summary>
    /// These masks stay at the default, empty value when the actor is not an ITeamMember, because
    /// only that branch assigns them.
    /// </summary>
    public  LayerMask                   DamageLayerMask { get; private set; }
    protected LayerMask                 CollisionLayerMask { get; private set; }

    protected virtual void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Drops every subscriber so the destroyed weapon keeps no references to listeners.
        ActorChangedEvent   = null;
    }


    public override void OnActorStart()
    {
        base.OnActorStart();

        var teamMember  = actor as ITeamMember;

        if (teamMember != null)
        {
            var match               = Match.Match.instance;
            // Friendly fire counts as off when no match instance exists.
            var isFriendlyFireOn    = match != null && match.IsFriendlyFireEnabled;
            var teamIndex           = teamMember.Team.index;

            DamageLayerMask     = TeamLayerUtils.GetWeaponDamageMask(teamIndex, _weaponDamageType, isFriendlyFireOn);
            CollisionLayerMask  = TeamLayerUtils.GetWeaponCollisionMask(teamIndex, _weaponDamageType, isFriendlyFireOn);
        }

        if (_hitEffects != null)
        {
            var count   = _hitEffects.Length;

            if (count > 0)
            {
                _hitEffectsCache    = new CachedObject.Cache[count];

                var cacheDef    = ObjectCacheManager.instance;

                for (var i = 0; i != count; ++i)
                {
                    _hitEffectsCache[i]     = cacheDef.GetCache(_hitEffects[i]);
                }
            }
        }

        // float.MinValue makes the elapsed time huge, so the first hit is never throttled.
        _lastHitEffectTime  = float.MinValue;
        _stats              = Common.Iface.FindIface<IActorStats>(actor);
        // Clearing the prefab array means a later OnActorStart keeps the existing caches instead
        // of rebuilding them.
        _hitEffects         = null;
    }

    public override void OnActorDestroy()
    {
        _stats  = null;
        base.OnActorDestroy();
    }


    #region implementation of IWeapon

    public event Action<IActor /*new actor*/, IActor /*old actor*/, IWeapon /*weapon*/> ActorChangedEvent;

    protected override void ChangeActor(IActor newActor)
    {
        // The stats belonged to the old actor, so Damage returns the unscaled base value until
        // OnActorStart looks them up again.
        _stats  = null;

        // Captured before the base call replaces actor, so listeners receive both the new and the
        // previous actor.
        var oldActor    = actor;

        base.ChangeActor(newActor);

        if (ActorChangedEvent != null)
        {
            ActorChangedEvent(newActor, oldActor, this);
        }
    }

    WeaponType IWeapon.WeaponType
    {
        get { return _weaponType; }
    }

    public WeaponDamageType WeaponDamageType
    {
        get { return _weaponDamageType; }
    }

    public float Damage
    {
        // Example: a base of 10 with an OutgoingDamageMod of 1.5 gives 15, and with no actor or no
        // stats it stays 10.
        get { return (actor == null || _stats == null) ? _damage : _damage * _stats.OutgoingDamageMod; }
    }

    public float HealLimitFactor
    {
        get { return _healLimitFactor; }
    }

    protected virtual IHitable ProcessHit(Collider hitCollider, Vector3 point, Vector3 normal)
    {
        // The collider's object may carry no IHitable; a null result still gets a general hit
        // effect and is returned unchanged.
        var hitable     = Common.Iface.FindIface<IHitable>(hitCollider.gameObject);

        ProcessHit(hitable, point, normal);

        return hitable;
    }

    protected virtual void ProcessHit(IHitable hitable, Vector3 point, Vector3 normal)
    {
        if (PrepareForHitEffect(point))
        {
            var hitType     = HitType.General;

            if (hitable != null)
            {
                hitType     = hitable.hitType;
            }

            HitEffect       hitEffect   = GetHitEffect(hitType);
            if (hitEffect != null)
            {
                hitEffect.Activate(point, normal);
            }
        }
    }

    #endregion

    protected bool hasHitEffects
    {
        get { return _hitEffectsCache != null; }
    }

    protected bool PrepareForHitEffect(Vector3 hitLocation)
    {
        if (!hasHitEffects)
        {
            return false;
        }

        var time    = Time.time;

        // Both tests must pass for a hit to be skipped. Example: with a 0.1 s window and a squared
        // distance of 4, a hit 0.05 s later and 1 unit away is skipped, while one 3 units away (9
        // ≥ 4) is shown.
        if (time - _lastHitEffectTime < _maxHitEffectSkipTime)
        {
            if ((hitLocation - _lastHitEffectLocation).sqrMagnitude < _hitEffectSkipDistanceSquared)
            {
                return false;
            }
        }

        // Only shown effects update the reference time and place, so a run of skipped hits is
        // measured from the last effect that was shown.
        _lastHitEffectTime      = time;
        _lastHitEffectLocation  = hitLocation;

        return true;
    }

    protected HitEffect GetHitEffect(HitType hitType)
    {
        // Requires the caches to exist, which callers ensure through PrepareForHitEffect. Example:
        // with two prefabs, a hit type whose value is 3 falls back to index 0.
        var effectIndex     = (int)hitType;

        if (effectIndex >= _hitEffectsCache.Length)
        {
            effectIndex = 0;
        }

        return _hitEffectsCache[effectIndex].TryRetainObject() as HitEffect;
    }

    public virtual void ApplyBalance(EquipBalance balance)
    {
        _damage             = balance.DamagePerParticle;
        // The impact type is cast straight to WeaponDamageType, so its numbering must match that
        // enum.
        _weaponDamageType   = (WeaponDamageType)balance.ImpactType;
        _healLimitFactor    = (float)balance.HealLimitFactor;
    }
}

}
