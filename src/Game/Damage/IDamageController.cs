/*
 * Contract for an object's hit points. It covers server-sent damage, heals and HP effects, local
 * HP changes and destruction, with events around each. It also holds damage and heal scales, a
 * heal limit, an owner and a shield flag.
 */
using System;

namespace Game.Damage
{
	public interface IDamageController
	{
		event Action<IDamageController, DamageInfo> WillHPChangeEvent;

		event Action<IDamageController, DamageInfo> HPChangedEvent;

		event Action<IDamageController, DamageInfo> Damaged;

		event Action<IDamageController, DamageInfo> Healed;

		event Action<IDamageController, float> HealLimitChanged;

		event Action<IDamageController, DamageInfo> DestructedEvent;

		/// <summary>
		/// Each of these returns a DamageResult telling whether the change was ignored, damaged,
		/// destroyed or healed the target.
		/// </summary>
		DamageResult InflictServerHpAffect(DamageInfo damageInfo);

		DamageResult InflictServerDamage(DamageInfo damageInfo);

		DamageResult InflictServerHeal(DamageInfo healInfo);

		DamageResult AffectHp(DamageInfo damageInfo);

		void Destruct(DamageInfo damageInfo);

		object owner
		{
			get;
			set;
		}

		float maxHP
		{
			get;
			set;
		}

		float HealLimit
		{
			get;
			set;
		}

		/// <summary>
		/// Read-only here: through this interface, HP changes only via the Inflict methods,
		/// AffectHp and Destruct.
		/// </summary>
		float hp
		{
			get;
		}

		float health
		{
			get;
		}

		float damageScale
		{
			get;
			set;
		}

		float HealScale
		{
			get;
			set;
		}

		bool isDestructed
		{
			get;
		}

		int damageProcessId
		{
			get;
			set;
		}

		bool IsShield
		{
			get;
		}
	}
}
