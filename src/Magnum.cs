/*
 * Particle gun whose hit damage falls off exponentially with the distance from the shot's origin.
 */
using UnityEngine;
using Game.Damage;
using Game.Actor;

public class Magnum : Game.Weapon.ParticleGun
{
	[SerializeField]
	private float _k2;

	[SerializeField]
	private float _k1 = 1f;
	[SerializeField]
	private float _k3 = 1f;

	protected override void InflictDamage(IDamageController damageController, ref RaycastHit hit, IHitable hitable)
	{
		// The multiplier is _k1 + _k2·e^(-d/_k3), which gives _k1 + _k2 at d = 0 and tends toward
		// _k1 as d grows. For example, _k1 1, _k2 0.5, _k3 10 and d 10 give about 1.18.
		damageInfo.damage = Damage * (_k1 + _k2 * Mathf.Exp(-Vector3.Distance(hit.point, lastShotPosition) / _k3));
		damageInfo.hitable = hitable;
		damageInfo.point = hit.point;
        damageInfo.distance = Game.Weapon.WeaponUtils.GetDamageDistanceSqrForClanQuest(this, hitable);
        damageController.AffectHp(damageInfo);
	}
}
