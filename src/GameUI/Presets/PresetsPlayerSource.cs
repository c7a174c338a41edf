/*
 * Treats presets 0 to Count minus 1 as bought and lists every store slot, bought or not, as a
 * choosable index.
 */
namespace GameUI.Presets
{
    /// <summary>
    /// Service class for interaction with hangar presets.
    /// Wraps Player.PresetsServerData and Player.garage.
    /// </summary>
    public class PresetsPlayerSource : IPresetsPanelSource
    {
        public int PurchasedPresetsCount { get { return Player.PresetsServerData.Count; } }
        
        public PresetsList PresetIndexes 
        { 
            get
            {
                // Lists every slot the store allows, including ones not yet bought; for example,
                // MaxPresetsInStore 4 gives [0, 1, 2, 3].
                int presetsCount = Player.PresetsServerData.MaxPresetsInStore;
                var presets = new int[presetsCount];
                for (int i = 0; i < presetsCount; i++)
                {
                    presets[i] = i;
                }
                return new PresetsList(presets);
            } 
        }

        public bool IsPresetUsable(int presetIndex)
        {
            // Indexes at or past Count are unbought, and the short-circuit keeps the garage from
            // being asked about them.
            bool presetExists = presetIndex < Player.PresetsServerData.Count;
            bool hasMechsInPreset = presetExists && Player.garage.GetMechsCount(presetIndex) > 0;
            return hasMechsInPreset;
        }

        public bool IsPresetPurchased(int presetIndex)
        {
            // With Count 2, presets 0 and 1 are purchased and 2 is not.
            return presetIndex < Player.PresetsServerData.Count;
        }
    }
}
