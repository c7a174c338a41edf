/*
 * Single-use crit event: Init registers it, and DoCrit unregisters it, applies an optional mesh
 * deformation and starts the equipment destruction for the configured slot.
 */
using System;
using UnityEngine;
using Game.Damage;
using Game.MeshTools;
using Game.Weapon;
using Game.Actor;
using Game.ParticleEffects;

[Serializable]
public class WeaponSlotCritEvent : ICritEvent {
	public int slotIndex;
	[SerializeField] 
	DeformationController _deformationController;
	public int deformationSectionIndex;
	public int deformationIndex;
	public ParticleHitEffectConfig damageEffectConfig;
	public Game.Equipment.Equipment damagedEquipmentInfo;
	public Vector3 effectShift;
	
	public void Init(CritDamageController damageController) {	
		damageController.AddCritEvent(this);	
	}
	
	public void DoCrit(CritDamageController damageController) {
		// Unregistering comes first, before any deformation or destruction work.
		damageController.RemoveCritEvent(this);
		if (_deformationController != null) {
			_deformationController.Deform(deformationSectionIndex, deformationIndex);
		}
		Game.ActorTools.EquipmentDestruction.DestructEquipment(damageController.actor, slotIndex, damageEffectConfig, damagedEquipmentInfo, effectShift);
	}
	public CritType type {
		get {
			return CritType.WEAPON;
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
