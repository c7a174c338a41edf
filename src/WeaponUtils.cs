using UnityEngine;
using Game.Actor;
using Game.Damage;
namespace Game.Weapon
{
	public static class WeaponUtils
	{
		static float CanNotCalculateDistanceReturnValue = 0;
		public static float GetDamageDistanceSqrForClanQuest(IWeapon damageSource, IHitable damageHitable)
		{
			var owner = damageSource.actor as Actor.Actor;
			if (null == owner)
			{
				return CanNotCalculateDistanceReturnValue;
			}
			var target = damageHitable.owner as Actor.Actor;
			if (null == target)
			{
				return CanNotCalculateDistanceReturnValue;
			}
			return (owner.root.position - target.root.position).sqrMagnitude;
		}
	}
}
