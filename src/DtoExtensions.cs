/*
 * DTO checks: an IdWithLong is empty when null or zero, and a preset mech matches only when preset
 * and slot both agree.
 */
using BattleMechs.Client.Game;
using BattleMechs.Client.Message;

public static class DtoExtensions {
    public static bool IsNullOrEmpty(this IdWithLong item) {
        return item == null || item.value == 0;
    }

    public static bool IsInPreset(this PresetMech mech, int presetIndex, int slotIndex) {
        return mech.PresetIndex == presetIndex && mech.SlotNumber == slotIndex;
    }
}
