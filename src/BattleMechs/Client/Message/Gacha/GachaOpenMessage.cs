/*
 * Asks to open a gacha container, with excluded item IDs, preset type, selected index, count,
 * happening ID and the watched video ad.
 */
using System.Collections.Generic;

namespace BattleMechs.Client.Message.Gacha
{
    public class GachaOpenMessage
    {
        public string ContainerId;
        public List<string> ExcludedItemIds;
        public string PresetType;
        public int SelectedIndex;
        public VideoAdWatchedMessage VideoAd;
        public int Count;
        public string HappeningId;
    }
}
