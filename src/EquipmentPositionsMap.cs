using System;

/// <summary>
/// The side of the mech a slot sits on; a slot may be marked for both sides.
/// </summary>
[Flags]
public enum EquipmentPositionsMap
{
	None = 0,
	Left = 1,
	Right = 2
}
