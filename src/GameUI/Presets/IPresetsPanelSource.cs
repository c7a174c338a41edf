namespace GameUI.Presets
{
    /// <summary>
    /// Where a presets panel takes its presets from: the player's hangar, another player's mechs
    /// or the current match.
    /// </summary>
    public interface IPresetsPanelSource
    {
        int PurchasedPresetsCount { get; }

        PresetsList PresetIndexes { get; }

        bool IsPresetUsable(int presetIndex);

        bool IsPresetPurchased(int presetIndex);
    }
}
