/*
 * Holds a battle's honor additions behind a resettable cursor, together with the maximum available
 * honor and the honor difference. The current and next lookups share that cursor, so calling
 * TryGetNextAddition changes what later TryGetCurrentAddition calls return.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;

namespace MVCS.View.Chest.Battle
{
  public class BattleChestHonorWrapper
  {
    public BattleChestHonorWrapper(List<HonorAddition> states, int maxHonor, int honorDiff)
    {
      HonorAdditions = new WRUtils.ResetableEnumerator<HonorAddition>(states);
      MaxAvailableHonor = maxHonor;
      HonorDiff = honorDiff;
    }

    private WRUtils.ResetableEnumerator<HonorAddition> HonorAdditions { get; set; }
    public int HonorDiff { get; private set; }
    public int MaxAvailableHonor { get; private set; }

    public HonorAddition TryGetCurrentAddition()
    {
      return HonorAdditions.Current;
    }

    public HonorAddition TryGetNextAddition()
    {
      // Returns null once the cursor reports that no further addition exists.
      return HonorAdditions.MoveNext() ? HonorAdditions.Current : null;
    }

    public bool IsOnLastAddition()
    {
      return HonorAdditions.IsLastElement();
    }
  }
}
