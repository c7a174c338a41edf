/*
 * Turns a chest status message into one wrapper per chest, each carrying the required honor of the
 * chest before it and after it. Every wrapper gets the same honor addition and hint flag.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;

namespace MVCS.View.Chest.Battle
{
  public static class BattleChestRewardMessageAdapter
  {
    public static List<BattleChestInfoMessageWrapper> Adapt(BattleChestStatusMessage chestStatus, HonorAddition honor, bool showRewardHint)
    {
      int prevChestHonor = 0;
      int count = chestStatus.BattleChestInfoMessages.Count;
      List<BattleChestInfoMessageWrapper> result = new List<BattleChestInfoMessageWrapper>(count);
      for(int index = 0; index < count; index++)
      {
        BattleChestInfoMessage chestInfo = chestStatus.BattleChestInfoMessages[index];
        // The last chest has no successor, so it uses its own threshold as the next one.
        BattleChestInfoMessage nextChestInfo = index < count - 1 ? chestStatus.BattleChestInfoMessages[index + 1] : chestInfo;

        var wrapper = new BattleChestInfoMessageWrapper
        {
          ChestInfo = chestInfo,
          PrevChestHonor = prevChestHonor,
          Honor = honor,
          ShowRewardHint = showRewardHint,
          NextChestHonor = nextChestInfo.RequiredHonor
        };
        // For example, thresholds 100, 250 and 500 give prev/next pairs of 0/250, 100/500 and
        // 250/500.
        prevChestHonor = chestInfo.RequiredHonor;
        result.Add(wrapper);
      }
      return result;
    }
  }
}
