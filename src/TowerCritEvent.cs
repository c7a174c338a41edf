/*
 * Crit event that slows or speeds a turret in stages. Each crit multiplies the turret's horizontal
 * rotation speed by the next speedMultipliers entry. It also plays the matching damage effect at
 * the actor's aim point, or at its position. It registers only when a turret and at least one
 * multiplier exist, and unregisters once the last multiplier is used.
 */
using System;
using UnityEngine;
using Game.Weapon;
using Game.Actor;
using Game.Audio;
using Game.LOD;

[Serializable]
public class TowerCritEvent : AbstractCritWithEffect, ICritEvent
{	
	public DamageEffect[] damageEffect;
	public Game.Weapon.Turret turret;
	public float[] speedMultipliers;
	
	private int _nextPhase; // used for switch turret speed on critical damage stage change	
	
	public void Init(CritDamageController damageController)
	{
		if (null != turret && speedMultipliers.Length > 0)
		{
			_nextPhase = 0;
			damageController.AddCritEvent(this);
		}
	}
	
	public void DoCrit(CritDamageController damageController)
	{
		// Example with three multipliers: calls use indices 0, 1 and 2, and the third call
		// unregisters the event because _nextPhase reaches 3.
		var index = _nextPhase++;
		if (_nextPhase >= speedMultipliers.Length || null == turret)
		{
			damageController.RemoveCritEvent(this);
		}
		  
		if (null != turret)
		{
			turret.horizRotationSpeed *= speedMultipliers[index];
		}

		if (damageEffect != null) {
			var aimTarget = damageController.actor as IAimTarget;
			var hitPoint = (aimTarget != null)?aimTarget.aimPoint:damageController.actor.position;
			// Stages without a matching entry in damageEffect play no effect.
			if (index < damageEffect.Length)
			{
				applyEffect(damageEffect[index], hitPoint);
			}
		}
	}
	
	public CritType type
	{
		get
		{
			return CritType.TOWER;
		}
	}

	public int currentStage
	{
		get
		{
			return 0;
		}
	}
}
