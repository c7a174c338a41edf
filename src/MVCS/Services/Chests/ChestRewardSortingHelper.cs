/*
 * Orders chest reward items in place by a fixed list of currency ids, putting ids not in the list
 * last.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Gacha.Reward;
using Solvovel.App.Utils.Extensions;

namespace MVCS.Services.Chests {
    public static class ChestRewardSortingHelper {
        public static readonly List<string> ChestRewardCurrencyOrder =
                new List<string>() {
                    "SOFT",
                    "HARD",
                    "WP",
                    "INFLUENCE",
                    "GACHA_TOKEN_BLUE",
                    "GACHA_TOKEN_GREEN",
                    "GACHA_TOKEN_RED",
                    "ROYALE_TOKEN"
                };

        public static void SortReward(List<ContentItemInfo> rewards) {
            rewards.Sort((left, right) => {
                // Count is passed as the fallback index for ids not in the list, which places them
                // after every listed currency.
                var leftIndex = ChestRewardCurrencyOrder.IndexOfOrDefault(left.Id, ChestRewardCurrencyOrder.Count);
                var rightIndex = ChestRewardCurrencyOrder.IndexOfOrDefault(right.Id, ChestRewardCurrencyOrder.Count);
                // lower index comes first
                if (leftIndex < rightIndex) {
                    return -1;
                }
                // Equal indexes compare as 0, and List.Sort is not stable, so items sharing an
                // index, such as two unknown ids, may change their relative order.
                return leftIndex > rightIndex ? 1 : 0;
            });
        }
    }
}
