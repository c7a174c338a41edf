/*
 * Builds gacha style keys from GachaViewType, an underscore and a lottery style id.
 */
using BattleMechs.Client.Message.Gacha;

namespace Solvovel.App.Utils.Extensions
{
    public static class GachaContainerExtensions
    {
        public static string GetStyle(this GachaContainerSettings settings)
        {
            // A null LotteryStyleId falls back to DEFAULT, so view type Wheel with no style gives
            // Wheel_DEFAULT.
            string lotteryStyleId = settings.LotteryStyleId ?? "DEFAULT";
            return ComposeStyle(settings, lotteryStyleId);
        }

        public static string GetDefaultStyle(this GachaContainerSettings settings)
        {
            return ComposeStyle(settings, "DEFAULT");
        }

        private static string ComposeStyle(GachaContainerSettings settings, string lotteryStyleId)
        {
            return string.Format("{0}_{1}", settings.GachaViewType, lotteryStyleId);
        }
    }
}
