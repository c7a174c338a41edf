/*
 * Turns a division's optional rewards into a list of currency items, adding HARD, then SOFT, then
 * WP only when each value is present and above zero. For example, hard null, soft 100 and WP 0
 * yield a single SOFT item of 100.
 */
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;

namespace GameUI
{
    public class DivisionInfoToContentItemCollectionConverter
    {
        /// <summary>
        /// The result may be empty when no reward is positive; callers get a new collection on each
        /// call.
        /// </summary>
        public static Collection<ContentItemInfo> Convert(DivisionInfo divisionInfo)
        {
            var result = new Collection<ContentItemInfo>();
            if (divisionInfo.RewardHard.HasValue && divisionInfo.RewardHard > 0)
            {
                var item = new ContentItemInfo
                {
                    Type = "CURRENCY",
                    Id = "HARD",
                    Value = divisionInfo.RewardHard.Value
                };
                result.Add(item);
            }

            if (divisionInfo.RewardSoft.HasValue && divisionInfo.RewardSoft > 0)
            {
                var item = new ContentItemInfo
                {
                    Type = "CURRENCY",
                    Id = "SOFT",
                    Value = divisionInfo.RewardSoft.Value
                };
                result.Add(item);
            }

            if (divisionInfo.RewardWp.HasValue && divisionInfo.RewardWp > 0)
            {
                var item = new ContentItemInfo
                {
                    Type = "CURRENCY",
                    Id = "WP",
                    Value = divisionInfo.RewardWp.Value
                };
                result.Add(item);
            }

            return result;
        }
    }
}
