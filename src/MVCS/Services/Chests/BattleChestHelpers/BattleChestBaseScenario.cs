/*
 * Shared base for battle chest scenarios that turn a chest status into a sequence of honor
 * additions. Each addition is a step from one honor value to another, optionally carrying a chest
 * reward. Subclasses must set ChestStatus and HonorAdditions, and may set RewardEnumerator, before
 * using MaxHonor or the helpers, which read them.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;
using MVCS.View.Chest.Battle;
using WRUtils;

namespace MVCS.Services.Chests.BattleChestHelpers {
    public abstract class BattleChestBaseScenario : IBattleChestScenario {
        protected ResetableEnumerator<BattleChestRewardMessage> RewardEnumerator;
        protected List<HonorAddition> HonorAdditions;
        protected BattleChestStatusMessage ChestStatus;

        public abstract BattleChestHonorWrapper ConvertChestHonorToAdditions(BattleChestStatusMessage battleChestStatus);

        /// <summary>
        /// The cap is the required honor of the last non-BLOCKED chest in list order, or 0 when the
        /// list is empty or every chest is blocked.
        /// </summary>
        public int MaxHonor {
            get {
                var chestInfo = ChestStatus.BattleChestInfoMessages
                    .FindLast(x => x.Status != "BLOCKED");
                return chestInfo != null ? chestInfo.RequiredHonor : 0;
            }
        }

        protected void AddInitialHonorAddition(int initialHonor) {
            HonorAdditions.Add(new HonorAddition(initialHonor, initialHonor, initialHonor, null, null));
        }

        protected void AddHonorAddition(BattleHonorRewardInfo honorForBattle, int fromHonor, int toHonor, int prevSessionHonor) {
            BattleChestRewardMessage reward = null;
            // A target of 0 marks a wrap back to an empty bar and takes the next chest reward, if
            // any remain.
            if (toHonor == 0) {
                if (RewardEnumerator != null && RewardEnumerator.MoveNext()) {
                    reward = RewardEnumerator.Current;
                }

                HonorAdditions.Add(new HonorAddition(fromHonor, toHonor, prevSessionHonor, honorForBattle, reward));
                return;
            }

            // Only the first threshold crossed splits the step. With thresholds 50 and 100, a step
            // from 30 to 70 gives 30 to 50 with the next reward, then 50 to 70. A step from 80 to
            // 100 gives a single step, because 100 is the cap.
            var chestIndex = ChestStatus.BattleChestInfoMessages.FindIndex(x => {
                return fromHonor < x.RequiredHonor && toHonor >= x.RequiredHonor;
            });

            if (chestIndex >= 0) {
                var intermediateHonor = ChestStatus.BattleChestInfoMessages[chestIndex].RequiredHonor;
                if (RewardEnumerator != null && RewardEnumerator.MoveNext()) {
                    reward = RewardEnumerator.Current;
                }

                HonorAdditions.Add(new HonorAddition(fromHonor, intermediateHonor, prevSessionHonor, honorForBattle, reward));
                if (intermediateHonor != MaxHonor) {
                    HonorAdditions.Add(new HonorAddition(intermediateHonor, toHonor, prevSessionHonor, honorForBattle, null));
                }
            } else {
                HonorAdditions.Add(new HonorAddition(fromHonor, toHonor, prevSessionHonor, honorForBattle, null));
            }
        }
    }
}
