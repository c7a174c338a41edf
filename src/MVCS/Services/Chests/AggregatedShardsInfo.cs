/*
 * Adds one public string field, ValueUiFriendly, to ContentItemInfo.
 */
using BattleMechs.Client.Message.Gacha.Reward;

namespace MVCS.Services.Chests {
    public class AggregatedShardsInfo : ContentItemInfo {
        public string ValueUiFriendly;
    }
}
