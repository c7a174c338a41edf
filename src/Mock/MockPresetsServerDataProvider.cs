/*
 * Provides hangar preset settings from a fixed config (five presets, price 500) rather than from a
 * server. Enabled is true once the constructor has set Config; Available also requires the
 * player's level to reach the config's minimum level, and MaxPresetsInStore gives 5 when available
 * and 1 otherwise. Count still reads the real player's server data.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;

namespace Mock
{
    public class MockPresetsServerDataProvider : IPresetsServerDataProvider
    {
        public MockPresetsServerDataProvider()
        {
            Config = new HangarPresetsConfig
                     {
                         HangarPresetsMaxCount = 5,
                         HangarPresetsPriceHard = 500,
                         HangarPresetsAvailableFromSlots = 1
                     };
        }


        public bool Enabled { get { return Config != null; } }
        public bool Available { get { return Enabled && Config.HangarPresetsAvailableFromLevel <= Player.level; } }
        public int MaxPresetsInStore { get { return Available ? Config != null ? Config.HangarPresetsMaxCount : 1 : 1; } }
        public int MinLevel { get { return Config.HangarPresetsAvailableFromLevel; } }
        public int Count { get { return Player.ServerPlayerData.HangarPresetsCount; } }
        public HangarPresetsConfig Config { get; private set; }
    }
}
