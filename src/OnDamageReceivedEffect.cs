/*
 * Shows pooled hit effects when the actor's damage controller is about to change HP from weapon
 * damage. In OnActorStart, when the component is enabled and has a controller, pairs and a running
 * match, it maps each WeaponDamageType to an object cache for its effect prefab and subscribes.
 * The handler takes an effect from the matching cache and activates it at the hit point.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.Damage;
using Game.ObjectCache;
using Game.Weapon;
using UnityEngine;

public class OnDamageReceivedEffect : BehaviourActorComponent
{
	[SerializeField] private DamageController _damageController;
	[SerializeField] private WeaponTypeEffectPair[] _weaponTypeEffectPairs;

	private Dictionary<WeaponDamageType, CachedObject.Cache> _effects = null;

	public override void OnActorStart()
	{
		base.OnActorStart();

		var match = Game.Match.Match.instance;

		if (enabled &&
			_damageController != null &&
			_weaponTypeEffectPairs != null &&
			match != null)
		{
			var objectCacheManager = ObjectCacheManager.instance;

			_effects = new Dictionary<WeaponDamageType, CachedObject.Cache>(_weaponTypeEffectPairs.Length);

			for (var i = 0; i < _weaponTypeEffectPairs.Length; ++i)
			{
				var type = _weaponTypeEffectPairs[i].WeaponDamageType;
				var effect = _weaponTypeEffectPairs[i].Effect;
				var cache = objectCacheManager.GetCache(effect);
				// Dictionary.Add throws on a repeated WeaponDamageType, so each type may appear
				// only once in the pairs.
				_effects.Add(type, cache);
			}

			_damageController.WillHPChangeEvent += OnWillHpChange;
		}

		// Cleared whether or not setup ran, so a later OnActorStart cannot build the map.
		_weaponTypeEffectPairs = null;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (_damageController != null)
		{
			_damageController.WillHPChangeEvent -= OnWillHpChange;
		}
	}

	private void OnWillHpChange(IDamageController damageController, DamageInfo damageInfo)
	{
		var weapon = damageInfo.causer as IWeapon;

		if (weapon == null ||
			_effects.ContainsKey(weapon.WeaponDamageType) == false)
		{
			return;
		}

		var hitDamageInfo = damageInfo as HitDamageInfo;
		// Damage that is not a HitDamageInfo has no point, so the effect appears at this object's
		// position.
		var hitPoint = hitDamageInfo != null ? hitDamageInfo.point : transform.position;
		var hitEffect = _effects[weapon.WeaponDamageType].TryRetainObject() as HitEffect;

		if (hitEffect != null)
		{
			hitEffect.Activate(hitPoint);
		}
	}

	[System.Serializable]
	private class WeaponTypeEffectPair
	{
		public WeaponDamageType WeaponDamageType;
		public GameObject Effect;
	}
}
