using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;
using MVCS.View.Chest.Battle;

namespace MVCS.Services.Chests.BattleChestHelpers {
    public class BattleChestGarageScenario : BattleChestBaseScenario {
        /// <summary>
        /// Garage view shows honor as a single static step with no animation.
        /// </summary>
        public override BattleChestHonorWrapper ConvertChestHonorToAdditions(BattleChestStatusMessage status) {
            ChestStatus = status;
            var honor = ChestStatus.CurrentHonor;
            // Honor at or over the cap wraps: 130 with a cap of 100 shows 30. A cap of 0
            // leaves honor unwrapped.
            if (MaxHonor > 0 && honor >= MaxHonor) honor %= MaxHonor;

            HonorAdditions = new List<HonorAddition> {
                new HonorAddition(honor, honor, honor, null, null)
            };

            return new BattleChestHonorWrapper(HonorAdditions, MaxHonor, honor);
        }
    }
}
