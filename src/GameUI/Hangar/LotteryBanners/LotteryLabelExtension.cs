/*
 * Treats a lottery label as absent unless it exists and has LabelOn set.
 */
using BattleMechs.Client.Message;

namespace GameUI.Hangar.LotteryBanners {
  public static class LotteryLabelExtension {
    public static LotteryLabelMessage GetActiveOrNull(this LotteryLabelMessage label) {
      return label != null && label.LabelOn ? label : null;
    }
  }
}
