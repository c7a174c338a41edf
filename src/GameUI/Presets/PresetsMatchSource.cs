/*
 * Preset panel data for the current match, read from Match.instance on every access. A preset
 * counts as both usable and purchased exactly when it holds at least one mech.
 */
using Game.Match;

namespace GameUI.Presets
{
    public class PresetsMatchSource : IPresetsPanelSource
    {
        public int PurchasedPresetsCount { get { return Match.instance.GetPresetsCount(); } }

        public PresetsList PresetIndexes { get { return Match.instance.GetPresetsList(); } }

        public bool IsPresetUsable(int presetIndex)
        {
            return Match.instance.GetMechsCountFromPreset(presetIndex) > 0;
        }

        public bool IsPresetPurchased(int presetIndex)
        {
            return Match.instance.GetMechsCountFromPreset(presetIndex) > 0;
        }
    }
}
