using System.Collections;
using System.Collections.Generic;
using Game.Equipment;

/// <summary>
/// What the menu shows of a mech: its names, speed, health, slots and ability.
/// </summary>
public interface IMechInfo
{
	string GetModelName();
	string GetModelDesc();
	float GetAverageSpeed();
	float GetMaxHP();
	int GetSlotsCount();
	EquipmentFlags GetSlotFlags(int slotIdx);
	List<int> GetSlotsByPos(EquipmentPositionsMap pos, BitArray allowedSlots);
	string GetAbilityName();
	string GetAbilityIcon();
}
