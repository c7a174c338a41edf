/*
 * Reads hangar preset settings from server custom params. Enabled means a config exists. Available
 * also requires the player level to reach the level threshold or the garage slot count to reach
 * the slot threshold. MinLevel becomes int.MaxValue when disabled, so no level reaches it.
 */
using BattleMechs.Client.Message;

public class PresetsServerDataProvider : IPresetsServerDataProvider
{
    public bool Enabled => Config != null;

    /// <summary>
    /// Either threshold is enough; for example, level 5 against a threshold of 10 still counts as
    /// available if 6 slots meet a slot threshold of 6.
    /// </summary>
    public bool Available => Enabled && (Config.HangarPresetsAvailableFromLevel <= Player.level ||
                                         Config.HangarPresetsAvailableFromSlots <= Player.garage.MechSlotsCount);

    public int Count => Player.ServerPlayerData != null ? Player.ServerPlayerData.HangarPresetsCount : 0;

    /// <summary>
    /// Falls back to 1 whenever presets are unavailable.
    /// </summary>
    public int MaxPresetsInStore => Available ? (Config != null ? Config.HangarPresetsMaxCount : 1) : 1;

    public int MinLevel => Enabled ? Config.HangarPresetsAvailableFromLevel : int.MaxValue;

    public HangarPresetsConfig Config => Player.serverCustomParamsData.HangarPresetsConfig;
}
