/*
 * Data bag for one battle chest entry: its info, the shared honor addition, the neighbouring
 * chests' honor thresholds and a hint flag.
 */
using BattleMechs.Client.Message.Chest;

namespace MVCS.View.Chest.Battle
{
  public class BattleChestInfoMessageWrapper
  {
    public BattleChestInfoMessage ChestInfo { get; set; }
    public HonorAddition Honor { get; set; }
    public int PrevChestHonor { get; set; }
    public int NextChestHonor { get; set; }
    public bool ShowRewardHint { get; set; }
  }
}
