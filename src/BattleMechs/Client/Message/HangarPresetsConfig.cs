/*
 * Hangar preset settings: availability from a level and from a slot count, a maximum count, and a
 * hard price held as a long.
 */
namespace BattleMechs.Client.Message
{
    public class HangarPresetsConfig
    {
        public int HangarPresetsAvailableFromLevel;
        public int HangarPresetsAvailableFromSlots;
        public int HangarPresetsMaxCount;
        public long HangarPresetsPriceHard;
    }
}
