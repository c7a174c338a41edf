using System;

/// <summary>
/// Kinds of equipment a mech slot takes (a slot may take several) and that an item suits.
/// </summary>
[Flags]
public enum EquipmentFlags
{
	None = 0,
	SlotRegular = 1,
	SlotHeavy = 2,
	SlotMid = 4,
	SlotAbility = 8
}
