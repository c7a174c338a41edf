/*
 * Builds the after-battle honor steps. Honor from acquired honor rewards is subtracted from the
 * current total to find the starting point, then added back reward by reward, with chest rewards
 * handed out as thresholds are crossed. The returned wrapper carries the cap and the acquired sum.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message.Chest;
using MVCS.View.Chest.Battle;
using WRUtils;

namespace MVCS.Services.Chests.BattleChestHelpers {
    public class BattleChestPostcombatScenario : BattleChestBaseScenario {
        private class HonorDiffInfo {
            public int Honor;
            public BattleHonorRewardInfo RewardInfo;
        }

        public override BattleChestHonorWrapper ConvertChestHonorToAdditions(BattleChestStatusMessage status) {
            ChestStatus = status;
            HonorAdditions = new List<HonorAddition>();
            var receivedRewards = ChestStatus.HonorRewards.FindAll(honorReward => honorReward.Acquired);
            var prevSessionHonor = receivedRewards.Sum(honorReward => honorReward.Honor);
            var currentHonor = ChestStatus.CurrentHonor - prevSessionHonor;

            if (ChestStatus.ChestRewards != null && ChestStatus.ChestRewards.Count > 0) {
                RewardEnumerator = new ResetableEnumerator<BattleChestRewardMessage>(ChestStatus.ChestRewards);
            }

            var diffInfo = new List<HonorDiffInfo>();

            // A start at or over the cap begins from 0, and the excess is replayed as extra steps
            // ahead of the acquired rewards.
            if (currentHonor >= MaxHonor) {
                AddInitialHonorAddition(0);
                diffInfo.AddRange(ConvertExcessiveHonorIntoDiffs(currentHonor - MaxHonor));
                currentHonor = 0;
            } else {
                AddInitialHonorAddition(currentHonor);
            }

            foreach (var reward in receivedRewards) {
                diffInfo.Add(new HonorDiffInfo {Honor = reward.Honor, RewardInfo = reward});
            }

            ConvertDiffsToAdditions(currentHonor, diffInfo);

            return new BattleChestHonorWrapper(HonorAdditions, MaxHonor, prevSessionHonor);
        }

        /// <summary>
        /// Returns the first threshold, in list order, above honor, treating honor at or over the
        /// cap as 0. Returns -1 when no threshold is above it.
        /// </summary>
        private int GetHonorRequredForNextChest(int honor) {
            if (honor >= MaxHonor) honor = 0;
            var index = ChestStatus.BattleChestInfoMessages.FindIndex(x => honor < x.RequiredHonor);
            return index >= 0 ? ChestStatus.BattleChestInfoMessages[index].RequiredHonor : -1;
        }

        /// <summary>
        /// Walks a running total through the diffs. Reaching the cap adds a step up to the cap,
        /// then a 0-to-0 reset step that takes the next chest reward, then the leftover from 0.
        /// With cap 100, total 80 and diff 50, this gives 80 to 100, the reset, then 0 to 30.
        /// </summary>
        private void ConvertDiffsToAdditions(int prevSessionHonor, List<HonorDiffInfo> diffInfo) {
            var currentHonor = prevSessionHonor;
            for (int i = 0; i < diffInfo.Count; i++) {
                var honor = diffInfo[i].Honor;
                var toHonor = currentHonor + honor;
                if (toHonor < MaxHonor) {
                    AddHonorAddition(diffInfo[i].RewardInfo, currentHonor, toHonor, prevSessionHonor);
                } else {
                    AddHonorAddition(diffInfo[i].RewardInfo, currentHonor, MaxHonor, prevSessionHonor);
                    var value = toHonor - MaxHonor;
                    // After a wrap, the previous-session value passed with every later step is 0.
                    prevSessionHonor = 0;
                    AddHonorAddition(null, 0, 0, prevSessionHonor);
                    if (value > 0) {
                        AddHonorAddition(null, 0, value, prevSessionHonor);
                    }
                    toHonor = value;
                }
                currentHonor = toHonor;
            }
        }

        /// <summary>
        /// Splits honor into threshold-sized steps that add up to the input, with a negative input
        /// counted as 0. With thresholds 30, 60 and 100 and 70 honor, the steps are 30, then 30 (60
        /// minus 30). The next 30 exceeds the remaining 10, so 10 ends the list: 30, 30, 10.
        /// </summary>
        private List<HonorDiffInfo> ConvertExcessiveHonorIntoDiffs(int honor) {
            if (honor < 0) honor = 0;
            var diffs = new List<HonorDiffInfo>();
            var h = 0;

            while (true) {
                var last = h;
                h = GetHonorRequredForNextChest(h);
                if (h < 0) { h = 0; break; }
                // The absolute next threshold becomes a step size. A result of -1 when no
                // threshold is found ends the loop, leaving the whole remainder last.
                if (h > last) h -= last;
                honor -= h;
                if (honor < 0) break;
                diffs.Add(new HonorDiffInfo {Honor = h});
            }
            diffs.Add(new HonorDiffInfo {Honor = honor + h});
            return diffs;
        }
    }
}
