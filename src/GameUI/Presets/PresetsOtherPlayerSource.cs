/*
 * Preset panel data for another player, derived entirely from a list of that player's mechs except
 * for the slot count.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message;

namespace GameUI.Presets
{
    public class PresetsOtherPlayerSource : IPresetsPanelSource
    {
        private readonly List<MechViewMessage> _mechs;

        public PresetsOtherPlayerSource(List<MechViewMessage> mechs)
        {
            _mechs = mechs;
        }

        public int PurchasedPresetsCount
        {
            // The highest preset index plus one: mechs in presets 0 and 2 give 3.
            get { return _mechs.Max(x => x.PresetIndex) + 1; }
        }

        public PresetsList PresetIndexes
        {
            get
            {
                // The slot count comes from the local player's server data, not from the viewed
                // player's mechs.
                int maxPresetsCount = Player.PresetsServerData.MaxPresetsInStore;
                int[] presets = new int[maxPresetsCount];
                for (int i = 0; i < maxPresetsCount; ++i)
                {
                    presets[i] = i;
                }
                return new PresetsList(presets);
            }
        }

        public bool IsPresetUsable(int presetIndex)
        {
            // Usable and purchased both mean that some mech sits in that preset.
            return _mechs.Any(x => x.PresetIndex == presetIndex);
        }

        public bool IsPresetPurchased(int presetIndex)
        {
            return _mechs.Any(x => x.PresetIndex == presetIndex);
        }
    }
}
